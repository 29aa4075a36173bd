/*
 * Maps each voice key to a sound asset name and a display line, plays a voice through the shared
 * AudioService singleton, and picks a random key of a category. Keys belong to a Type only by
 * their name prefix, so ChoiseKey finds its candidates from the enum names alone. The chosen key
 * then goes to Play, GetAssetPath or GetText, which look it up in the two maps.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class IonaVoice
{
    /// <summary>
    /// Member names matter: ChoiseKey groups keys by the text before the number, so Gacha01 to
    /// Gacha05 form the Gacha group, and renaming a member moves it to another group or out of
    /// every group.
    /// </summary>
    public enum Key
    {
        Gacha01   = 0,
        Gacha02   = 1,
        Gacha03   = 2,
        Gacha04   = 3,
        Gacha05   = 4,
        Doya01    = 5,
        Doya02    = 6,
        Doya03    = 7,
        Doya04a   = 8,
        Doya04b   = 9,
        Doya05a   = 10,
        Doya05b   = 11,
        Doya06    = 12,
        Dere01a   = 13,
        Dere01b   = 14,
        Dere02    = 15,
        Dere03    = 16,
        Dere04    = 17,
        Dere05    = 18,
        Dere06    = 19,
        Dere07    = 20,
        Dere08    = 21,
        Kyogaku01 = 22,
        Kyogaku02 = 23,
        Kyogaku03 = 24,
        Kyogaku04 = 25,
        Kyogaku05 = 26,
        Kyogaku06 = 27,
        Kyogaku07 = 28,
        Kyogaku08a = 29,
        Kyogaku08b = 30,
        Yokoku01  = 31,
        Yokoku03  = 32,
        Yokoku07  = 33,
        Yokoku08  = 34,
    }

    /// <summary>
    /// Each name must be a prefix of the Key names it covers; the groups hold Gacha 5, Doya 8, Dere
    /// 9, Kyogaku 9 and Yokoku 4 keys.
    /// </summary>
    public enum Type
    {
        Gacha    = 0,
        Doya     = 1,
        Dere     = 2,
        Kyogaku  = 3,
        Yokoku   = 4,
    }

    /// <summary>
    /// Asset names don't follow the key names one to one (Doya01 uses a 01a file, Kyogaku keys are
    /// spelled kyougaku with an a suffix), so they can't be built from the enum, and a key without
    /// an entry here makes Play and GetAssetPath throw KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Key, string> ASSET_MAP = new Dictionary<Key, string>()
    {
        { Key.Dere01a   , "iona_dere_01a"    },
        { Key.Dere01b   , "iona_dere_01b"    },
        { Key.Dere02    , "iona_dere_02"     },
        { Key.Dere03    , "iona_dere_03"     },
        { Key.Dere04    , "iona_dere_04"     },
        { Key.Dere05    , "iona_dere_05"     },
        { Key.Dere06    , "iona_dere_06"     },
        { Key.Dere07    , "iona_dere_07"     },
        { Key.Dere08    , "iona_dere_08"     },
        { Key.Doya01    , "iona_doya_01a"    },
        { Key.Doya02    , "iona_doya_02"     },
        { Key.Doya03    , "iona_doya_03"     },
        { Key.Doya04a   , "iona_doya_04a"    },
        { Key.Doya04b   , "iona_doya_04b"    },
        { Key.Doya05a   , "iona_doya_05a"    },
        { Key.Doya05b   , "iona_doya_05b"    },
        { Key.Doya06    , "iona_doya_06"     },
        { Key.Gacha01   , "iona_gacha_01"    },
        { Key.Gacha02   , "iona_gacha_02"    },
        { Key.Gacha03   , "iona_gacha_03"    },
        { Key.Gacha04   , "iona_gacha_04"    },
        { Key.Gacha05   , "iona_gacha_05"    },
        { Key.Kyogaku01 , "iona_kyougaku_01a" },
        { Key.Kyogaku02 , "iona_kyougaku_02a" },
        { Key.Kyogaku03 , "iona_kyougaku_03a" },
        { Key.Kyogaku04 , "iona_kyougaku_04a" },
        { Key.Kyogaku05 , "iona_kyougaku_05a" },
        { Key.Kyogaku06 , "iona_kyougaku_06a" },
        { Key.Kyogaku07 , "iona_kyougaku_07a" },
        { Key.Kyogaku08a , "iona_kyougaku_08a" },
        { Key.Kyogaku08b , "iona_kyougaku_08b" },
        { Key.Yokoku01  , "iona_yokoku_01"   },
        { Key.Yokoku03  , "iona_yokoku_03"   },
        { Key.Yokoku07  , "iona_yokoku_07"   },
        { Key.Yokoku08  , "iona_yokoku_08"   },
    };

    /// <summary>
    /// Each \n starts a new display line; Kyogaku08a and Kyogaku08b share one text while playing
    /// different assets.
    /// </summary>
    public static readonly Dictionary<Key, string> TEXT_MAP = new Dictionary<Key, string>()
    {
        { Key.Dere01a  , "え…？昇格？"                  },
        { Key.Dere01b  , "ほんとにいいの…？"              },
        { Key.Dere02   , "…ありがとう"                  },
        { Key.Dere03   , "手…繋いで欲しいな…"          },
        { Key.Dere04   , "ぽかぽかするね"               },
        { Key.Dere05   , "諦めないで…？"               },
        { Key.Dere06   , "ラブコールだよ♡"               },
        { Key.Dere07   , "一緒に祈って…"               },
        { Key.Dere08   , "ドキドキ…"                },
        { Key.Doya01   , "えっへん！\nどんなもんだーい！" },
        { Key.Doya02   , "イオナ様に\n感謝するのだ〜♪" },
        { Key.Doya03   , "イオナに\nまっかせなさ～い♪" },
        { Key.Doya04a  , "どーん！"                    },
        { Key.Doya04b  , "イオナちゃん\nとーじょー！"    },
        { Key.Doya05a  , "ピキーン！"                  },
        { Key.Doya05b  , "イオナちゃん\n見えました！"    },
        { Key.Doya06   , "どやぁ〜！"                  },
        { Key.Gacha01  , "コールするよー！"            },
        { Key.Gacha02  , "タップしてねっ♪"            },
        { Key.Gacha03  , "いっくよ～♪"                 },
        { Key.Gacha04  , "パトランプが光ると\nイイことがあるよっ！"      },
        { Key.Gacha05  , "イオナが登場すると\n期待出来るかも！？"     },
        { Key.Kyogaku01, "はわわわわッ！！" + "\n" + "す、すっごいのきたーー！" },
        { Key.Kyogaku02, "ひゃー！"  + "\n" + "これは激アツだよーー！"    },
        { Key.Kyogaku03, "わーい♪"  + "\n" + "大物の予感がするよーー！！" },
        { Key.Kyogaku04, "やった～～～！！" + "\n" + "頑張ったぞーー！" },
        { Key.Kyogaku05, "キャーキャー！" + "\n" + "イオナちゃん大ピーンチ！"    },
        { Key.Kyogaku06, "あわわわッ！！"  + "\n" + "ひ、非常事態だよー！？"  },
        { Key.Kyogaku07, "なに！？なに！？" + "\n" + "どうなっちゃうのー！？" },
        { Key.Kyogaku08a, "わー！わー！" + "\n" + "だーー！！" },
        { Key.Kyogaku08b, "わー！わー！" + "\n" + "だーー！！" },
        { Key.Yokoku01  , "また。コールしてねっ♪" },
        { Key.Yokoku03  , "またイオナに会いにきてねっ！" },
        { Key.Yokoku07  , "またイオナと" + "\n" + "遊んでね？" + "\n" + "ばいばーい♪" },
        { Key.Yokoku08  , "わー！おめでとー♡" + "\n" + "よかったね♪" },
    };
    /// <summary>
    /// Passes only the bare asset name, without the directory that GetAssetPath adds.
    /// </summary>
    public void Play(Key key)
    {
        SingletonMonoBehaviour<AudioService>.Instance.PlayVoice(ASSET_MAP[key]);
    }

    public string GetAssetPath(Key key)
    {
        // For example Dere02 gives sounds/voice/iona_dere_02.
        return string.Format("sounds/voice/{0}", ASSET_MAP[key]);
    }

    public string GetText(Key key)
    {
        // A key missing from TEXT_MAP throws here instead of yielding an empty string.
        return TEXT_MAP[key] ?? string.Empty;
    }

    public Key ChoiseKey(Type type)
    {
        // ToString gives the member name, such as Doya, which is then matched against each Key
        // name.
        var typeString = type.ToString();
        var keys = (Key[])Enum.GetValues(typeof(Key));
        // Ordering by a fresh Guid per element shuffles the matches, so First returns a random key
        // of the group; it throws when nothing matches, as for a Type value outside the declared
        // members.
        return keys.Where(key => key.ToString().StartsWith(typeString))
                   .OrderBy(i => Guid.NewGuid())
                   .First();
    }
}
