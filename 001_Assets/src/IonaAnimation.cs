/*
 * Runs a SpriteStudio character animation in a gacha sequence, as an opening tap, a cut-in whose
 * expression depends on the gacha and its rarest result, or a closing notice. Prepare chooses the
 * voice lines and texts. PrepareGameObjects loads the prefab, selects the animation and computes a
 * text position for each line, and then Play runs it. During playback, user-data markers step
 * through the prepared lines in order, playing each voice and showing its text; other markers hide
 * the text. Prepare must run before PrepareGameObjects, which reads the cut-in type it sets.
 */
using UniRx;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

public class IonaAnimation : GachaAnimationBase
{
    public enum Type
    {
        Begining,
        Cutin,
        Notice
    }

    public enum CutinType
    {
        None,
        Doya,
        Odoroki,
        Tere
    }

    /// <summary>
    /// There is no Cutin entry because GetIonaPath builds cut-in prefab paths from the cut-in type.
    /// </summary>
    private static readonly Dictionary<Type, string> IONA_PATH_MAP = new Dictionary<Type, string> {
        { Type.Begining, "Gacha/Iona/doya/Prefab/iona_tap" },
        { Type.Notice, "Gacha/Iona/doya/Prefab/iona_bye" }
    };

    private static readonly Dictionary<CutinType, string> CUTIN_ANIMATION_NAME_MAP = new Dictionary<CutinType, string> {
        { CutinType.None, string.Empty },
        { CutinType.Doya, "doya" },
        { CutinType.Odoroki, "odoroki" },
        { CutinType.Tere, "tere" }
    };

    private static readonly Dictionary<CutinType, IonaVoice.Type> CUTIN_VOICE_MAP = new Dictionary<CutinType, IonaVoice.Type> {
        { CutinType.None, IonaVoice.Type.Doya },
        { CutinType.Doya, IonaVoice.Type.Doya },
        { CutinType.Odoroki, IonaVoice.Type.Kyogaku },
        { CutinType.Tere, IonaVoice.Type.Dere },
    };

    private Type type;
    private IonaVoice voice;

    /// <summary>
    /// These three lists run in parallel, one entry per line in play order, and Prepare and
    /// PrepareGameObjects append to them without clearing.
    /// </summary>
    private List<string> voiceTexts = new List<string>();
    private List<IonaVoice.Key> voiceKeys = new List<IonaVoice.Key>();
    private List<Vector3> textPositions = new List<Vector3>();

    private GachaAnimationText gachaAnimationText;

    private CutinType cutinType;
    /// <summary>
    /// Index of the next line to play; it stops at the last entry rather than running past it.
    /// </summary>
    private int voiceCurrentIndex;

    public IonaAnimation(Type ionaAnimationType, GachaAnimationText gachaAnimationText) : base()
    {
        this.type = ionaAnimationType;
        this.gachaAnimationText = gachaAnimationText;
        this.voice = new IonaVoice();
    }

    public override void Prepare(GachaAnimationFacade.Parameter parameter)
    {
        cutinType = CutinType.None;

        if (type == Type.Cutin)
        {
            // A grade-up cut-in gets an extra first line, using the voice a paid rarity 4 result
            // without grade-up would get, before the line for the final cut-in.
            if (parameter.willGradeUp) {
                var voiceType = GetVoiceType(GetIonaCutin(parameter.gacha, 4, false));
                var key = voice.ChoiseKey(voiceType);
                voiceKeys.Add(key);
                voiceTexts.Add(voice.GetText(key));
            }
            cutinType = GetIonaCutin(parameter.gacha, parameter.RarestId, parameter.willGradeUp);
        }
        // Begining and Notice also add exactly one line here, since GetVoiceType ignores the
        // cut-in type for them.
        var voiceType2 = GetVoiceType(cutinType);
        var key2 = voice.ChoiseKey(voiceType2);
        voiceKeys.Add(key2);
        voiceTexts.Add(voice.GetText(key2));
    }

    public override void PrepareGameObjects(GachaAnimationFacade.Parameter parameter, GameObject containerObject)
    {
        var path = GetIonaPath(type);
        // A cut-in with no expression has no prefab, so no object is created, and Play returns an
        // empty sequence for it.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }
        
        animationObject = CreateAnimationObject(path, containerObject);
        ssPartsRoot = animationObject.GetComponent<Script_SpriteStudio_Root>();
        var animationName = GetAnimationName(type, parameter.gacha, parameter.RarestId, parameter.willGradeUp);
        animationIndex = ssPartsRoot.IndexGetAnimation(animationName);
        
        onUserDataCallback = OnUserDataCallback;

        // アニメーション中のUserDataのコールバックで使われる
        List<CutinType> cutinTypes = new List<CutinType>();
        // Must mirror the line order built in Prepare so that each text position pairs with its
        // voice and text.
        if (type == Type.Cutin && parameter.willGradeUp)
        {
            cutinTypes.Add(GetIonaCutin(parameter.gacha, 4, false));
        }
        cutinTypes.Add(cutinType);
        foreach (var t in cutinTypes)
        {
            textPositions.Add(GetTextPosition(type, t));
        }
    }

    public override void Teardown()
    {
        eventResources.Dispose();
        base.Teardown();
    }

    public override IObservable<UniRx.Unit> Play()
    {
        // Completes at once, without playing, when a cut-in has no expression to show.
        if (type == Type.Cutin && cutinType == CutinType.None)
        {
            return Observable.Empty<UniRx.Unit>();
        }
        return PlayCore(animationIndex);
    }

    public string GetVoiceAssetPath()
    {
        return voice.GetAssetPath(voiceKeys[voiceCurrentIndex]);
    }
    
    private string GetIonaPath(Type ionaType)
    {
        if (ionaType == Type.Cutin)
        {
            // E.g. Odoroki gives Gacha/Iona/doya/Prefab/iona_odoroki under PARENT_DIR, taken from
            // the type name in lower case.
            return cutinType == CutinType.None ? string.Empty : string.Format("{0}/Gacha/Iona/doya/Prefab/iona_{1}", PARENT_DIR, cutinType.ToString().ToLower());
        }
        else
        {
            return PARENT_DIR + "/" + IONA_PATH_MAP[ionaType];
        }
    }

    private CutinType GetIonaCutin(Gacha gacha, int rarestId, bool willGradeUp)
    {
        // Example: a free gacha with rarest 3 or more gives Doya; a paid one with rarest 5 gives
        // Odoroki, or Tere on grade-up; paid rarest 3 or a free one below 3 gives None.
        if (gacha.IsFree && rarestId >= 3)
        {
            return CutinType.Doya;
        }
        else if (!gacha.IsFree)
        {
            if (rarestId == 4)
            {
                return willGradeUp ? CutinType.Tere : CutinType.Doya;
            }
            else if (rarestId == 5)
            {
                return willGradeUp ? CutinType.Tere : CutinType.Odoroki;
            }
        }
        return CutinType.None;
    }

    private IonaVoice.Type GetVoiceType(CutinType cutinType)
    {
        if (type == Type.Begining)
        {
            return IonaVoice.Type.Gacha;
        }
        else if (type == Type.Cutin)
        {
            return CUTIN_VOICE_MAP[cutinType];
        }
        else
        {
            return IonaVoice.Type.Yokoku;
        }
    }

    private string GetAnimationName(Type ionaType, Gacha gacha, int rarestId, bool willGradeUp)
    {
        switch (ionaType)
        {
            case Type.Begining:
                return "a";
            case Type.Cutin:
                return CUTIN_ANIMATION_NAME_MAP[GetIonaCutin(gacha, rarestId, willGradeUp)];
            case Type.Notice:
                return "normal";
            default:
                return string.Empty;
        }
    }

    private Vector3 GetTextPosition(Type ionaType, CutinType cutinType = CutinType.None)
    {
        if (ionaType == Type.Begining)
        {
            return new Vector3(0f, 365f);
        }
        else if (ionaType == Type.Cutin)
        {
            switch (cutinType)
            {
                case CutinType.Doya:
                    return new Vector3(-100f, 320f);
                case CutinType.Odoroki:
                    return new Vector3(0f, 400f);
                case CutinType.Tere:
                    return new Vector3(-10f, -230f);
                case CutinType.None:
                    return Vector3.zero;
                default:
                    break;
            }
        }
        else if (ionaType == Type.Notice)
        {
            return new Vector3(-100f, 320f);
        }
        
        return Vector3.zero;
    }

    protected void OnUserDataCallback(Library_SpriteStudio.Data.AttributeUserData data)
    {
        // Only these entry markers play a line and advance; the cut-in _out markers below only
        // hide the text.
        if (data.Text == "tap_in" 
                || data.Text == "doya_in" || data.Text == "odoroki_in" || data.Text == "tere_in"
                || data.Text == "bye_in" || data.Text == "bye2_in")
        {
            voice.Play(voiceKeys[voiceCurrentIndex]);
            gachaAnimationText.Show(voiceTexts[voiceCurrentIndex], textPositions[voiceCurrentIndex]);
            // Clamped so later markers replay the last line; e.g. with two keys the indices go 0,
            // then 1, then 1.
            voiceCurrentIndex = Math.Min(voiceKeys.Count - 1, voiceCurrentIndex + 1);
        }
        if (data.Text == "doya_out" || data.Text == "odoroki_out" || data.Text == "tere_out")
        {
            gachaAnimationText.Hide();
        }
    }
}
