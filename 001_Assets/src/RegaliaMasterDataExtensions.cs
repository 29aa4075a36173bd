/*
 * Prefixes a master's name with its quality name in that quality's color markup, looking the
 * quality up by id in UserService's constants.
 */
using UnityEngine;

public static class RegaliaMasterDataExtensions
{
    public static string TitleLabel(this RegaliaMasterData source, int qualityId)
    {
        QualityType qualityType = SingletonMonoBehaviour<UserService>.Instance.RegaliaConsts.QualityTypesMap[qualityId];
        return string.Format("[{0}][{1}][-] ", qualityType.ColorCode, qualityType.Name) + source.Name;
    }
}
