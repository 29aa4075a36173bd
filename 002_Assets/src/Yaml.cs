/*
 * Reads a flat key-value text resource in a simplified YAML form into a string dictionary,
 * optionally decrypting it first. The constructor loads once; for encrypted files the path goes
 * through EncodeMD5 and the bytes through DecryptAES256CBC. Load strips comments and all spaces,
 * splits each line at colons, and rejoins any extra parts into the value. Lines indented by two
 * spaces are appended to the previous key. The typed getters return the default for missing or
 * empty values and otherwise parse the text.
 */
using UnityEngine;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class Yaml {
    /// <summary>
    /// コメントや半角スペースをキャプチャする正規表現
    /// </summary>
    public static Regex YAML_IGNORE = new Regex( "(#.*$| )");

    /// <summary>
    /// データー
    /// </summary>
    public Dictionary<string, string> Values {
        get;
        private set;
    }

    public Yaml( string path, bool encrypt = false ) {
        var lockObj = new System.Object();
        lock( lockObj ) {
            if( !this.isLoaded ) {
                Load( !encrypt ? path : Singleton<ConvertUtil>.Instance.EncodeMD5( path ), encrypt );
                this.isLoaded = true;
            }
        }
    }

    bool isLoaded = false;

    /// <summary>
    /// Yamlファイルを読み込む
    /// </summary>
    /// <param name="path">Path.</param>
    public void Load( string path, bool encrypt = false ) {
        if( Values == null ) {
            Values = new Dictionary<string, string>();
        }
        var asset = Resources.Load( path ) as TextAsset;
        if( asset != null ) {
            string text;
            if( encrypt ) {
                text = Encoding.UTF8.GetString( Singleton<CipherUtil>.Instance.DecryptAES256CBC( asset.bytes ) )                
                .TrimEnd( new char[] { '\0' } );
            } else {
                text = asset.text;
            }
            var lines = text.Split( new string[] { "\r\n", "\n" }, System.StringSplitOptions.None );
            string lastKey = null;
            foreach( var line in lines ) {
                var ignoreRemovedLine = YAML_IGNORE.Replace( line, string.Empty );
                var values = ignoreRemovedLine.Split( ':' );
                // The raw line is tested, so indentation survives stripping. With lastKey "msg"
                // holding "first", the line "  second" makes the value "first\r\nsecond", keeping
                // its spaces and "#" text.
                if( lastKey != null && line.IndexOf( "  " ) == 0 ) {
                    // 複数行テキスト
                    Values[lastKey] = Values[lastKey] + "\r\n" + line.Substring( 2 );
                } else if( values.Length >= 2 ) {
                    lastKey = values[0];
                    // A repeated key overwrites the earlier value.
                    Values[lastKey] = values[1];
                    // コメントアウトされていないコロン付きテキスト
                    if( values.Length > 2 ) {
                        var max = values.Length;
                        for( var i = 2; i < max; i++ ) {
                            // コロンで繋げる（入れ子構造だった場合）
                            Values[lastKey] = Values[lastKey] + ":" + values[i];
                        }
                    }
                } else {
                    // A line with no colon, such as a blank or comment line, ends continuation, so
                    // later indented lines are not appended.
                    lastKey = null;
                }
            }
        }
        Resources.UnloadAsset( asset );
    }

    /// <summary>
    /// 文字列取得
    /// </summary>
    /// <returns>The get.</returns>
    /// <param name="key">Key.</param>
    public string Get( string key, string defaultValue = null ) {
        if( !Values.ContainsKey( key ) ) {
            return defaultValue;
        }
        return Values[key];
    }

    public int GetInt( string key, int defaultValue = 0 ) {
        var result = Get( key );
        if( string.IsNullOrEmpty( result ) ) {
            return defaultValue;
        }
        // Int32.Parse uses the current culture and throws on text that is not an integer.
        return Int32.Parse( result );
    }

    public float GetFloat( string key, float defaultValue = 0 ) {
        var result = Get( key );
        if( string.IsNullOrEmpty( result ) ) {
            return defaultValue;
        }
        // The invariant culture makes "1.5" parse with '.' as the decimal point whatever the
        // device locale.
        return float.Parse( result, System.Globalization.CultureInfo.InvariantCulture );
    }

    public bool GetBool( string key, bool defaultValue = false ) {
        var result = Get( key );
        if( string.IsNullOrEmpty( result ) ) {
            return defaultValue;
        }
        // Boolean.Parse accepts only "true" or "false", ignoring case; text such as "yes" throws.
        return Boolean.Parse( result );
    }
}
