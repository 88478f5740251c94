/*
 * Reads JSON text assets from Resources and writes the values into the game and story objects that
 * GlobalDataControl exposes; it also loads background textures into ImageControl. Awake must run
 * first, because it caches both components, the story and game objects, and the swap count that
 * shuffle uses. loadGameData fills game-wide tables from the init file. Its story_all and opening
 * values are then used by loadStoryData and loadOpeningData. Each scene loader parses its file,
 * unloads the text asset and then calls LoadBGImage for the chosen background. The static helpers
 * at the end wrap JSON lookups and conversions so that failures come back as null or 0 instead of
 * exceptions.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using MiniJSON;

/// <summary>
/// Expects GlobalDataControl and ImageControl on the same GameObject. If either is missing,
/// GetComponent returns null and the first member access in Awake or in a loader throws.
/// </summary>
public class DataLoadManager : MonoBehaviour
{
    /// <summary>
    /// Every path here is passed to Resources.Load, so it is relative to a Resources folder. BGDIR,
    /// for example, expands to "Texture/BG/".
    /// </summary>
    private const string TEXTDIR    = "Text/";
    private const string TEXTUREDIR = "Texture/";
    private const string BGDIR      = TEXTUREDIR + "BG/";
    private const string ATLASDIR   = TEXTUREDIR + "Atlas/";

    private GlobalDataControl data_control;
    private ImageControl      image_control;
    private GlobalDataControl.STORY_DATA story;
    private GlobalDataControl.GAME_INIT game;

    /// <summary>
    /// The number of random swaps shuffle performs. It is taken from game.pieceAll once in Awake,
    /// so it does not depend on the length of the array being shuffled.
    /// </summary>
    private int shuffleCount;

    /// <summary>
    /// Used as a column index into every comma-separated per-mode list in the story file. It stays
    /// NONE until loadStoryData copies the mode from the save data.
    /// </summary>
    private PLAY_MODE playMode = PLAY_MODE.NONE;

    //分割で使用する文字一覧
    private char[] splitter = { ',' };

    /// <summary>
    /// The order matters: data_control must be assigned before story, gameInit and pieceAll can be
    /// read from it.
    /// </summary>
    void Awake()
    {
        data_control = transform.GetComponent<GlobalDataControl>();
        image_control = transform.GetComponent<ImageControl>();
        story = data_control.story;
        game = data_control.gameInit;

        shuffleCount = game.pieceAll;
    }

    /// <summary>
    /// Swaps two positions chosen independently shuffleCount times. When both picks are the same
    /// index, that swap does nothing. On an empty array Random.Range(0, 0) returns 0, so the first
    /// swap reads list[0] and throws.
    /// </summary>
    void shuffle<T>(ref T[] list)
    {
        int len = list.Length;
        for (int i = 0; i < this.shuffleCount; ++i)
        {
            int rnd1 = UnityEngine.Random.Range(0, len);
            int rnd2 = UnityEngine.Random.Range(0, len);

            T tmp = list[rnd2];
            list[rnd2] = list[rnd1];
            list[rnd1] = tmp;
        }
    }

    /// <summary>
    /// Linear scan that stops at the first element whose CompareTo returns 0. An empty list gives
    /// false. With strings this is a text comparison, so "05" does not match "5".
    /// </summary>
    bool compare<T>(ref T[] list, ref T value) where T : IComparable
    {
        bool flg = false;
        int len = list.Length;
        for (int i = 0; i < len; ++i)
        {
            if (list[i].CompareTo(value) == 0)
            {
                flg = true;
                break;
            }
        }
        return flg;
    }

    /// <summary>
    /// Splits on commas and converts each piece with T's public static Parse(string), found by
    /// reflection. For example, explode&lt;int&gt;("3,5,7") gives {3,5,7}. An empty input still
    /// yields one empty piece. For int or float that empty piece makes Parse throw, and the
    /// exception arrives wrapped by MethodInfo.Invoke.
    /// </summary>
    T[] explode<T>(string str)
    {
        string[] strs = str.Split(splitter);
        T[] list = new T[strs.Length];
        for (int i = 0; i < strs.Length; ++i)
        {
            System.Type type = typeof(T);
            BindingFlags flags = BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static;
            MethodInfo met = type.GetMethod("Parse", flags, null, new System.Type[] { typeof(string) }, null);
            // string has no Parse(string), so strings take this branch and are stored as they are.
            // Any other type without Parse fails this cast with InvalidCastException.
            if (met == null)
            {
                list[i] = (T)(object)strs[i];
            }
            else
            {
                list[i] = (T)met.Invoke(type, new object[] { strs[i] });
            }
        }
        return list;
    }

    /// <summary>
    /// Joins with commas. A separator is added only once the accumulated text is non-empty, so
    /// leading empty elements leave no comma: {"", "a"} gives "a", not ",a".
    /// </summary>
    string implode<T>(ref T[] pieces)
    {
        string str = string.Empty;
        foreach (T obj in pieces)
        {
            if (str != string.Empty)
            {
                str += ",";
            }
            str += obj.ToString();
        }
        return str;
    }

    /// <summary>
    /// Converts through the string form, so a JSON number or quoted text give the same result: 3 or
    /// "3" both yield int 3. Backslash, tab, CR, LF and backspace are trimmed from both ends first.
    /// A null object becomes an empty string, which parses to nothing for int, float or bool and
    /// throws FormatException.
    /// </summary>
    T ConvTo<T>(object obj)
    {
        char[] trimChars = { '\\', '\t', '\r', '\n', '\b' };
        string str = Convert.ToString(obj).Trim(trimChars);
        if (typeof(T) == typeof(string))
        {
            return (T)(object)str;
        }
        else if (typeof(T) == typeof(bool))
        {
            // A bool is true only when the text parses to the integer 1. "0" and "2" give false,
            // and "true" throws FormatException.
            return (T)(object)(int.Parse(str) == 1);
        }
        else if (typeof(T) == typeof(int))
        {
            return (T)(object)int.Parse(str);
        }
        else if (typeof(T) == typeof(float))
        {
            return (T)(object)float.Parse(str);
        }
        // Types other than string, bool, int and float are cast straight from the original object
        // without any conversion.
        return (T)obj;
    }
    /// <summary>
    /// 初期化パラメータ読込
    /// </summary>
    public void loadGameData()
    {
        // Resources.Load returns null when the asset is missing, and txt.text below then throws
        // NullReferenceException.
        string datafile = TEXTDIR + "init";

        TextAsset txt = Resources.Load(datafile, typeof(TextAsset)) as TextAsset;

        IDictionary dict = Json.Deserialize(txt.text) as IDictionary;

        // story_all later sizes sceneAchieveId here and rankBase in loadStoryData. opening picks
        // the file that loadOpeningData reads.
        game.story_all = ConvTo<int>(dict["storyAll"]);
        game.opening = ConvTo<int>(dict["opening"]);

        // The name arrays are sized by game.charaAll rather than by the JSON count. Extra JSON
        // entries are ignored, and slots with no entry stay null.
        IList charas = dict["characters"] as IList;
        game.names = new string[game.charaAll];
        game.firstNames = new string[game.charaAll];
        for (int i = 0; i < game.charaAll; ++i)
        {
            if (i < charas.Count)
            {
                game.names[i] = ConvTo<string>((charas[i] as IDictionary)["name"]);
                game.firstNames[i] = ConvTo<string>((charas[i] as IDictionary)["firstName"]);
            }
        }

        // Each rank entry must carry name, percent, and two-element comment and find lists. Ranks
        // beyond the JSON count keep null strings and a range of 0.
        IList ranks = dict["ranks"] as IList;
        game.rankList = new string[game.rankAll];
        game.rankRange = new int[game.rankAll];
        game.rankMess1 = new string[game.rankAll];
        game.rankMess2 = new string[game.rankAll];
        game.rankText1 = new string[game.rankAll];
        game.rankText2 = new string[game.rankAll];
        for (int i = 0; i < game.rankAll; ++i)
        {
            if (i < ranks.Count)
            {
                game.rankList[i] = ConvTo<string>((ranks[i] as IDictionary)["name"]);
                game.rankRange[i] = ConvTo<int>((ranks[i] as IDictionary)["percent"]);
                game.rankMess1[i] = ConvTo<string>((((ranks[i] as IDictionary)["comment"]) as IList)[0]);
                game.rankMess2[i] = ConvTo<string>((((ranks[i] as IDictionary)["comment"]) as IList)[1]);
                game.rankText1[i] = ConvTo<string>((((ranks[i] as IDictionary)["find"]) as IList)[0]);
                game.rankText2[i] = ConvTo<string>((((ranks[i] as IDictionary)["find"]) as IList)[1]);
            }
        }

        // nameList is a single comma string. Names past pieceAll are dropped by the break below,
        // and missing ones leave null slots.
        game.pieceName = new string[game.pieceAll];
        string[] strlist = explode<string>(ConvTo<string>((dict["pieces"] as IDictionary)["nameList"]));
        for (int i = 0; i < strlist.Length; ++i)
        {
            if (game.pieceAll < (i + 1))
            {
                break;
            }
            game.pieceName[i] = strlist[i];
        }

        // Each scene achievement entry carries one id per play mode, so three columns follow the
        // story number.
        int playModeMax = 3;

        IDictionary achieves = dict["achieveId"] as IDictionary;
        IList temp = achieves["scene"] as IList;
        // Each scene entry has the form "storyNo,id0,id1,id2" with a 1-based story number. For
        // example, "2,a,b,c" sets sceneAchieveId[1] = {a,b,c}. Stories with no entry stay null.
        // Only the upper bound is checked, so a story number of 0 gives index -1 and throws.
        game.sceneAchieveId = new string[game.story_all][];
        for (int i = 0; i < temp.Count; ++i)
        {
            string[] strs = explode<string>(ConvTo<string>(temp[i]));
            int no = int.Parse(strs[0]) - 1;
            if (no < game.story_all)
            {
                game.sceneAchieveId[no] = new string[playModeMax];
                game.sceneAchieveId[no][0] = strs[1];
                game.sceneAchieveId[no][1] = strs[2];
                game.sceneAchieveId[no][2] = strs[3];
            }
        }

        // End entries have the form "endNo,id", again 1-based. Ending numbers of endAll or more
        // are skipped.
        temp = achieves["end"] as IList;
        game.endAchieveId = new string[game.endAll];
        for (int i = 0; i < temp.Count; ++i)
        {
            string[] strs = explode<string>(ConvTo<string>(temp[i]));
            int no = int.Parse(strs[0]) - 1;
            if (no < game.endAll)
            {
                game.endAchieveId[no] = strs[1];
            }
        }

        // At most three ids are kept, one per play mode. Any further entries are dropped, and
        // missing ones stay null.
        string[] allaStrs = explode<string>(ConvTo<string>(achieves["allA"]));
        game.allARankAchieveId = new string[playModeMax];
        for (int i = 0; i < allaStrs.Length; ++i)
        {
            if (i >= playModeMax)
            { 
                break;
            }
            game.allARankAchieveId[i] = allaStrs[i];
        }
        game.allClearAchieveId = ConvTo<string>(achieves["all"]);

        game.piecePosCalc = ConvTo<bool>(dict["piecePosCalc"]);

        // By this point every value has been copied out as strings or numbers, so the parsed tree
        // and the text asset can be released.
        dict.Clear();
        dict = null;
		Resources.UnloadAsset(txt);
        txt = null;
    }
    /// <summary>
    /// ストーリーパラメータ読込
    /// </summary>
    public void loadStoryData()
    {
        int no = story.story_now;

        // The mode cast to int selects the column in every per-mode list below. Each such list
        // therefore needs at least playMode + 1 entries, or the index throws.
        playMode = data_control.saveData.mode;

        // The file name is zero-padded to three digits. For example, story_now 7 gives
        // "Text/st007".
        string datafile = TEXTDIR + "st" + string.Format("{0:000}", no);

        TextAsset txt = Resources.Load(datafile, typeof(TextAsset)) as TextAsset;

        IDictionary dict = Json.Deserialize(txt.text) as IDictionary;

        //パラメータ
        IDictionary opti         = dict["option"] as IDictionary;
        IDictionary baseRankTemp = opti["baseRank"] as IDictionary;
        IList clearRankTemp      = ((IDictionary)opti["clearRank"])["rank"] as IList;
        IList endRankTemp        = ((IDictionary)opti["endRank"])["rank"] as IList;
        IList itemRankTemp       = ((IDictionary)opti["itemRank"])["rank"] as IList;

        // These are split now but parsed only after the search mode is known. Each holds one value
        // per play mode.
        string[] baseTimeValue  = ConvTo<string>(baseRankTemp["time"]).Split(new char[] { ',' });
        string[] baseDivValue   = ConvTo<string>(baseRankTemp["delimiter"]).Split(new char[] { ',' });

        // Each clearRank entry is a per-mode list. With entry "3,4,5" and playMode 1, nextno[i]
        // becomes 4. Ranks past the JSON count stay 0.
        story.nextno = new int[game.rankAll];
        for (int i = 0; i < game.rankAll; ++i)
        {
            if (i < clearRankTemp.Count)
            {
                string[] nextnox = ConvTo<string>(clearRankTemp[i]).Split(new char[] { ',' });
                story.nextno[i] = int.Parse(nextnox[(int)playMode]);
            }
        }

        story.endno = new int[game.rankAll];
        for (int i = 0; i < game.rankAll; ++i)
        {
            if (i < endRankTemp.Count)
            {
                string[] endnox = ConvTo<string>(endRankTemp[i]).Split(new char[] { ',' });
                story.endno[i] = int.Parse(endnox[(int)playMode]);
            }
        }

        // A jagged array of item ids per rank. Ranks without an entry stay null rather than empty.
        story.get_list = new int[game.rankAll][];
        for (int i = 0; i < game.rankAll; ++i)
        {
            if (i < itemRankTemp.Count)
            {
                string[] strs = explode<string>(ConvTo<string>(itemRankTemp[i]));
                story.get_list[i] = new int[strs.Length];
                for (int j = 0; j < strs.Length; ++j)
                {
                    story.get_list[i][j] = int.Parse(strs[j]);
                }
            }
        }

        IDictionary scene = opti["scene"] as IDictionary;
        // Kept on the story so that LoadBGImage can load it at the end of this method.
        story.bg_id = (BACKGROUND)ConvTo<int>(scene["bgId"]);

        IList backlist = scene["layer"] as IList;
        // Each layer entry has the form "light,alpha" and is parsed as floats. The id is the
        // layer's position in the list.
        story.back = new GlobalDataControl.STORY_ITEM[backlist.Count];
        for (int i = 0; i < backlist.Count; ++i)
        {
            float[] back = explode<float>(ConvTo<string>(backlist[i]));
            story.back[i] = new GlobalDataControl.STORY_ITEM();
            story.back[i].id = i;
            story.back[i].light = back[0];
            story.back[i].alpha = back[1];
        }

        story.place = ConvTo<string>(scene["place"]);
        story.purpose = ConvTo<string>(scene["purpose"]);
        // The level is stored as a fraction, so 75 becomes 0.75.
        story.level = ConvTo<float>(scene["level"]) / 100;

        IDictionary modeTemp = opti["searchmode"] as IDictionary;

        // Min and max are per-mode lists. As used below, min is the number of targets per round
        // and max is the total number of targets. The Txt variants apply to text search modes.
        string[] searchMinx    = ConvTo<string>(modeTemp["searchMin"]).Split(new char[] { ',' });

        string[] searchMaxx    = ConvTo<string>(modeTemp["searchMax"]).Split(new char[] { ',' });

        string[] searchMinTxtx = ConvTo<string>(modeTemp["searchMinTxt"]).Split(new char[] { ',' });
        string[] searchMaxTxtx = ConvTo<string>(modeTemp["searchMaxTxt"]).Split(new char[] { ',' });

        string[] silhouette    = ConvTo<string>(modeTemp["silhouettemode"]).Split(new char[] { ',' });
        string[] normaltext    = ConvTo<string>(modeTemp["textmode"]).Split(new char[] { ',' });
        string[] anagramtext   = ConvTo<string>(modeTemp["anagrammode"]).Split(new char[] { ',' });
        string[] searchlight   = ConvTo<string>(modeTemp["searchlight"]).Split(new char[] { ',' });

        int searchMin    = int.Parse(searchMinx[(int)playMode]);

        int searchMax    = int.Parse(searchMaxx[(int)playMode]);

        int searchMinTxt = int.Parse(searchMinTxtx[(int)playMode]);
        int searchMaxTxt = int.Parse(searchMaxTxtx[(int)playMode]);

        // When the debug start flag is on, the mode flags and zoom settings come from gameDebug
        // instead of the file.
        if (data_control.gameDebug.start)
        {
            story.silhouette    = data_control.gameDebug.silhouette;
            story.normaltext    = data_control.gameDebug.text;
            story.anagramtext   = data_control.gameDebug.anagram;
            story.searchlight   = data_control.gameDebug.light;

            story.zoomup        = data_control.gameDebug.zoom;
            story.zoomupcount   = data_control.gameDebug.zoomcount;
            story.zoomuptime    = data_control.gameDebug.zoomtime;
        }
        else
        {
            story.silhouette    = ConvTo<bool>(silhouette[(int)playMode]);
            story.normaltext    = ConvTo<bool>(normaltext[(int)playMode]);
            story.anagramtext   = ConvTo<bool>(anagramtext[(int)playMode]);
            story.searchlight   = ConvTo<bool>(searchlight[(int)playMode]);

            story.zoomup        = ConvTo<bool>(modeTemp["zoomup"]);
            story.zoomupcount   = ConvTo<int>(modeTemp["zoomupcount"]);
            story.zoomuptime    = ConvTo<float>(modeTemp["zoomuptime"]);
        }
        
        // Any mode other than EASY or NORMAL, NONE included, uses the hard pattern list.
        string[] patternList;
        if (playMode == PLAY_MODE.EASY)
        {
            patternList = ConvTo<string>(modeTemp["easypattern"]).Split(new char[] { ',' });
        }
        else if (playMode == PLAY_MODE.NORMAL)
        {
            patternList = ConvTo<string>(modeTemp["normalpattern"]).Split(new char[] { ',' });
        }
        else
        {
            patternList = ConvTo<string>(modeTemp["hardpattern"]).Split(new char[] { ',' });
        }

        // storyData is a list here. Element 0 holds the message script and element 1 holds the
        // patterns read further down.
        IDictionary texts = (((dict["storys"] as IDictionary)["storyData"]) as IList)[0] as IDictionary;
        IList messlist = texts["textData"] as IList;

        story.mess = new GlobalDataControl.STORY_MESS[messlist.Count];

        int mlc = 0;
        foreach (IDictionary mess in messlist)
        {
            story.mess[mlc]                = new GlobalDataControl.STORY_MESS();
            story.mess[mlc].ch_id          = (CHARACTER)ConvTo<int>(mess["chId"]);
            story.mess[mlc].first_flag     = ConvTo<bool>(mess["firstFlag"]);
            story.mess[mlc].stand_flag     = ConvTo<bool>(mess["standFlag"]);
            story.mess[mlc].face_id        = (FACE)ConvTo<int>(mess["faceNo"]);
            story.mess[mlc].face_sub_id    = (FACE)ConvTo<int>(mess["faceNoSub"]);
            story.mess[mlc].direction      = ConvTo<bool>(mess["dirFlag"]);
            story.mess[mlc].ms_id          = (CHARACTER)ConvTo<int>(mess["msId"]);
            // The mess field is split on commas into separate text lines.
            story.mess[mlc].text           = explode<string>(ConvTo<string>(mess["mess"]));

            // The optional keys are written only when present. Otherwise the fields keep whatever
            // a new STORY_MESS holds.
            if (mess.Contains("efctFire"))
            {
                story.mess[mlc].efctFire   = ConvTo<bool>(mess["efctFire"]);
            }
            if (mess.Contains("bgChg"))
            {
                // bgChg has the form "bg,layer,fade,from,to", with from and to as percentages. For
                // example, "2,1,1,0,100" means background 2, layer 1, fade on, going from 0 to
                // 1.0.
                string[] bgtemp            = explode<string>(ConvTo<string>(mess["bgChg"]));
                story.mess[mlc].bg_id      = (BACKGROUND)int.Parse(bgtemp[0]);
                story.mess[mlc].layer_id   = (LAYER)int.Parse(bgtemp[1]);
                story.mess[mlc].fade       = (int.Parse(bgtemp[2]) == 1);
                story.mess[mlc].fadeFrom   = (float.Parse(bgtemp[3]) / 100);
                story.mess[mlc].fadeTo     = (float.Parse(bgtemp[4]) / 100);
            }
            if (mess.Contains("othImg"))
            {
                // The othImg layout is: [0] form slot, [1] layer whose scale is used, [2] z, [3]
                // light %, [4] transparency %, [5] x, [6] y, [7..9] rotation. Alpha is 1 minus the
                // percentage, so 30 gives 0.7. The image id is the speaker's ch_id.
                string[] othertemp         = explode<string>(ConvTo<string>(mess["othImg"]));
                int k                      = int.Parse(othertemp[0]);
                story.mess[mlc].form[k]                = new GlobalDataControl.STORY_ITEM();
                story.mess[mlc].form[k].id             = (int)story.mess[mlc].ch_id;
                story.mess[mlc].form[k].light          = (float.Parse(othertemp[3]) / 100);
                story.mess[mlc].form[k].alpha          = (1 - (float.Parse(othertemp[4]) / 100));
                story.mess[mlc].form[k].x              = float.Parse(othertemp[5]);
                story.mess[mlc].form[k].y              = float.Parse(othertemp[6]);
                story.mess[mlc].form[k].z              = float.Parse(othertemp[2]);
                story.mess[mlc].form[k].scl_x          = image_control.getLayerScalePiece(int.Parse(othertemp[1]));
                story.mess[mlc].form[k].scl_y          = image_control.getLayerScalePiece(int.Parse(othertemp[1]));
                story.mess[mlc].form[k].scl_z          = 1f;
                story.mess[mlc].form[k].rot_x          = float.Parse(othertemp[7]);
                story.mess[mlc].form[k].rot_y          = float.Parse(othertemp[8]);
                story.mess[mlc].form[k].rot_z          = float.Parse(othertemp[9]);
            }
            ++mlc;
        }

        IDictionary patternData = (((dict["storys"] as IDictionary)["storyData"]) as IList)[1] as IDictionary;
        IList patterns = patternData["pattern"] as IList;

        int listCount = patternList.Length;

        // Pattern list entries are 1-based pattern numbers. With list "1,3" the random pick gives
        // index 0 or 2.
        int patternRnd = (int.Parse(patternList[UnityEngine.Random.Range(0, listCount)])) - 1;

        // A positive debug pattern overrides the random choice. It is first clamped down to the
        // number of patterns, and the clamped value is written back into gameDebug.
        if (data_control.gameDebug.start && data_control.gameDebug.pattern > 0)
        {
            if (data_control.gameDebug.pattern > patterns.Count)
            {
                data_control.gameDebug.pattern = patterns.Count;
            }
            patternRnd = data_control.gameDebug.pattern - 1;
        }

        IDictionary pattern = (IDictionary)patterns[patternRnd];
        IList piecelist = pattern["item"] as IList;

        story.item = new GlobalDataControl.STORY_ITEM[piecelist.Count];

        // The search field lists the piece ids the player must find. The pieces not in that list
        // become filler candidates below.
        string search_id    = ConvTo<string>(pattern["search"]);
        string[] search_ids = explode<string>(search_id);

        string backImgId = string.Empty;

        mlc = 0;
        // Each piece uses the same layout as othImg, except that [0] is the piece id. Ids are
        // matched against the search ids as text.
        foreach (string pieces in piecelist)
        {
            string[] piece = explode<string>(pieces);
            story.item[mlc] = new GlobalDataControl.STORY_ITEM();
            string val = piece[0];
            story.item[mlc].id = int.Parse(val);
            
            if (this.compare(ref search_ids, ref val) == false)
            {
                // backImgId builds up as a comma list of the non-search ids, for example "4,9,12".
                if (backImgId != string.Empty)
                {
                    backImgId += ",";
                }
                backImgId += val;
            }

            story.item[mlc].light          = (float.Parse(piece[3]) / 100);
            story.item[mlc].alpha          = (1 - (float.Parse(piece[4]) / 100));
            story.item[mlc].x              = float.Parse(piece[5]);
            story.item[mlc].y              = float.Parse(piece[6]);
            story.item[mlc].z              = float.Parse(piece[2]);
            story.item[mlc].scl_x          = image_control.getLayerScalePiece(int.Parse(piece[1]));
            story.item[mlc].scl_y          = image_control.getLayerScalePiece(int.Parse(piece[1]));
            story.item[mlc].scl_z          = 1f;
            story.item[mlc].rot_x          = float.Parse(piece[7]);
            story.item[mlc].rot_y          = float.Parse(piece[8]);
            story.item[mlc].rot_z          = float.Parse(piece[9]);
            ++mlc;
        }

        // sLen counts the enabled display modes and doubles if searchlight is on, since each mode
        // then also gets a light variant. For example, silhouette plus normaltext with searchlight
        // gives 4 entries: DEFAULT, SILHOUETTEANDLIGHT, NOMALTEXT and NOMALTEXTANDLIGHT.
        int sLen = 0;
        if (story.silhouette)
        {
            ++sLen;
        }
        if (story.normaltext)
        {
            ++sLen;
        }
        if (story.anagramtext)
        {
            ++sLen;
        }
        if (story.searchlight)
        {
            sLen *= 2;
        }
        SEARCH_MODE[] searchlist = new SEARCH_MODE[sLen];

        int slc = 0;
        if (story.silhouette)
        {
            searchlist[slc++] = SEARCH_MODE.DEFAULT;
            if (story.searchlight)
            {
                searchlist[slc++] = SEARCH_MODE.SILHOUETTEANDLIGHT;
            }
        }
        if (story.normaltext)
        {
            searchlist[slc++] = SEARCH_MODE.NOMALTEXT;
            if (story.searchlight)
            {
                searchlist[slc++] = SEARCH_MODE.NOMALTEXTANDLIGHT;
            }
        }
        if (story.anagramtext)
        {
            searchlist[slc++] = SEARCH_MODE.ANAGRAMTEXT;
            if (story.searchlight)
            {
                searchlist[slc] = SEARCH_MODE.ANAGRAMTEXTANDLIGHT;
            }
        }
        
        // The upper bound of Random.Range for ints is exclusive, so every filled slot can be
        // picked. If all three mode flags are false, sLen is 0 and this index throws.
        story.search_mode = searchlist[UnityEngine.Random.Range(0, sLen)];

        // This depends on story_all from loadGameData. The entries are not filled in this method.
        story.rankBase = new GlobalDataControl.STORY_BASE[game.story_all];

        //ベースタイム 時間,ポイント
        float basetime = float.Parse(baseTimeValue[(int)playMode]);
        float basepoint = float.Parse(baseDivValue[(int)playMode]);

        int searchStart = 0;
        int searchEnd = 0;
        
        //モードでスタートを変更
        if (story.search_mode == SEARCH_MODE.DEFAULT ||
              story.search_mode == SEARCH_MODE.SILHOUETTEANDLIGHT)
        {
            searchStart = searchMin;
            searchEnd = searchMax;
        }
        else
        {
            searchStart = searchMinTxt;
            searchEnd = searchMaxTxt;
        }
        // round_all = ceil(searchEnd / searchStart). For example, 10 and 4 give 3 rounds. A
        // searchStart of 0 or less leaves 0 rounds, so search_list ends up empty.
        story.round_all = 0;
        if (searchStart > 0)
        {
            story.round_all = Mathf.CeilToInt(searchEnd / (float)searchStart);
        }
        story.round_now = 1;
        // The rank timing receives the base time, the point value and the total target count.
        data_control.setRankTime(basetime, basepoint, searchEnd);

        
        // Filler ids are shuffled so that the ones appended next are a random subset.
        string[] back_ids = explode<string>(backImgId);
        this.shuffle<string>(ref back_ids);

        string search_all = search_id;

        // The total is padded up to searchEnd with filler ids. For example, searchEnd 10 with 3
        // search ids appends 7 fillers. This needs at least backMin filler ids, and if backMin is
        // 0 or less nothing is appended.
        int backMin = searchEnd - search_ids.Length;
        for (int i = 0; i < backMin; ++i)
        {
            search_all += ",";
            search_all += back_ids[i];
        }

        // The combined list is shuffled, so search ids and fillers are mixed before being split
        // into rounds.
        int[] searchNums = explode<int>(search_all);
        this.shuffle<int>(ref searchNums);

        story.search_list = new int[story.round_all][];

        int[][] searchTemp = new int[story.round_all][];
        
        // The shuffled list is cut into chunks of searchStart, with the last chunk taking the
        // remainder. Tracing 10 and 4: round 0 gets indices 0–3 and round 1 gets 4–7. Round 2 has
        // 12 >= 10, so it is sized 2 and gets 8–9, and the inner loop breaks at index 10.
        for (int i = 0; i < story.round_all; ++i)
        {
            if ((i + 1) * searchStart >= searchEnd)
            {
                searchTemp[i] = new int[searchEnd - i * searchStart];
            }
            else
            {
                searchTemp[i] = new int[searchStart];
            }

            for (int j = 0; j < searchStart; ++j)
            {
                int num = (i * searchStart) + j;
                if (num + 1 > searchEnd) { break; }
                searchTemp[i][j] = searchNums[num];
            }
        }
        // The chunk order is randomised. Each round makes up to round_all*2 random picks for a
        // chunk not yet used, then falls back to the first unused chunk in order. Each taken chunk
        // is copied and set to null, so every chunk is used exactly once.
        for (int i = 0; i < story.round_all; ++i)
        {
            int k = -1;
            for (int j = 0; j < story.round_all * 2; ++j)
            {
                k = UnityEngine.Random.Range(0, story.round_all);
                if (searchTemp[k] != null) { break; }
                k = -1;
            }
            if (k < 0)
            {
                for (int j = 0; j < story.round_all; ++j)
                {
                    if (searchTemp[j] != null)
                    {
                        k = j;
                        break;
                    }
                }
            }
            story.search_list[i] = new int[searchTemp[k].Length];
            for (int j = 0; j < searchTemp[k].Length; ++j)
            {
                story.search_list[i][j] = searchTemp[k][j];
            }
            searchTemp[k] = null;
        }

        // The value is reset so that a back image from an earlier story does not carry over. It
        // uses the othImg layout plus a fade flag at [10], where "1" means true.
        story.back_img       = null;
        if (pattern.Contains("othImg"))
        {
            story.back_img = new GlobalDataControl.STORY_ITEM();
            string[] backtemp          = explode<string>(ConvTo<string>(pattern["othImg"]));
            story.back_img.id          = int.Parse(backtemp[0]);
            story.back_img.light       = (float.Parse(backtemp[3]) / 100);
            story.back_img.alpha       = (1 - (float.Parse(backtemp[4]) / 100));
            story.back_img.x           = float.Parse(backtemp[5]);
            story.back_img.y           = float.Parse(backtemp[6]);
            story.back_img.z           = float.Parse(backtemp[2]);
            story.back_img.scl_x       = image_control.getLayerScalePiece(int.Parse(backtemp[1]));
            story.back_img.scl_y       = image_control.getLayerScalePiece(int.Parse(backtemp[1]));
            story.back_img.scl_z       = 1f;
            story.back_img.rot_x       = float.Parse(backtemp[7]);
            story.back_img.rot_y       = float.Parse(backtemp[8]);
            story.back_img.rot_z       = float.Parse(backtemp[9]);
            story.back_img.fade        = ConvTo<bool>(backtemp[10]);
        }

        // The background is loaded only after the text asset has been released, using the bg_id
        // read above.
        dict.Clear();
        dict = null;
		Resources.UnloadAsset(txt);
        txt = null;

        //背景画像読込
        LoadBGImage(story.bg_id);
    }
    /// <summary>
    /// オープニングパラメータ読込
    /// </summary>
    public void loadOpeningData()
    {
        int no = game.opening;

        // opening comes from loadGameData. For example, opening 1 gives "Text/op001".
        string datafile = TEXTDIR + "op" + string.Format("{0:000}", no);

        TextAsset txt = Resources.Load(datafile, typeof(TextAsset)) as TextAsset;

        IDictionary dict = Json.Deserialize(txt.text) as IDictionary;

        //パラメータ
        IDictionary opti = dict["option"] as IDictionary;
        IDictionary scene = opti["scene"] as IDictionary;
        story.bg_id = (BACKGROUND)ConvTo<int>(scene["bgId"]);
        story.place = ConvTo<string>(scene["place"]);

        // Unlike story files, storyData here is a single dictionary rather than a list. Messages
        // have no efctFire or bgChg handling.
        IList texts = (((dict["storys"] as IDictionary)["storyData"]) as IDictionary)["textData"] as IList;

        story.mess = new GlobalDataControl.STORY_MESS[texts.Count];

        int ckc = 0;
        foreach (IDictionary mess in texts)
        {
            story.mess[ckc] = new GlobalDataControl.STORY_MESS();
            story.mess[ckc].ch_id       = (CHARACTER)ConvTo<int>(mess["chId"]);
            story.mess[ckc].first_flag  = ConvTo<bool>(mess["firstFlag"]);
            story.mess[ckc].stand_flag  = ConvTo<bool>(mess["standFlag"]);
            story.mess[ckc].face_id     = (FACE)ConvTo<int>(mess["faceNo"]);
            story.mess[ckc].face_sub_id = (FACE)ConvTo<int>(mess["faceNoSub"]);
            story.mess[ckc].direction   = ConvTo<bool>(mess["dirFlag"]);
            story.mess[ckc].ms_id       = (CHARACTER)ConvTo<int>(mess["msId"]);
            story.mess[ckc].text        = explode<string>(ConvTo<string>(mess["mess"]));
            if (mess.Contains("othImg"))
            {
                string[] othertemp      = explode<string>(ConvTo<string>(mess["othImg"]));
                int k                   = int.Parse(othertemp[0]);
                story.mess[ckc].form[k]             = new GlobalDataControl.STORY_ITEM();
                story.mess[ckc].form[k].id          = (int)story.mess[ckc].ch_id;
                story.mess[ckc].form[k].light       = (float.Parse(othertemp[3]) / 100);
                story.mess[ckc].form[k].alpha       = (1 - (float.Parse(othertemp[4]) / 100));
                story.mess[ckc].form[k].x           = float.Parse(othertemp[5]);
                story.mess[ckc].form[k].y           = float.Parse(othertemp[6]);
                story.mess[ckc].form[k].z           = float.Parse(othertemp[2]);
                story.mess[ckc].form[k].scl_x       = image_control.getLayerScalePiece(int.Parse(othertemp[1]));
                story.mess[ckc].form[k].scl_y       = image_control.getLayerScalePiece(int.Parse(othertemp[1]));
                story.mess[ckc].form[k].scl_z       = 1f;
                story.mess[ckc].form[k].rot_x       = float.Parse(othertemp[7]);
                story.mess[ckc].form[k].rot_y       = float.Parse(othertemp[8]);
                story.mess[ckc].form[k].rot_z       = float.Parse(othertemp[9]);
            }
            ++ckc;
        }

        dict.Clear();
        dict = null;
		Resources.UnloadAsset(txt);
        txt = null;

        LoadBGImage(story.bg_id);
    }
    /// <summary>
    /// エンディングパラメータ読込
    /// </summary>
    public void loadEndingData()
    {
        // story.ending must already have been set before this is called. It gives file names such
        // as "Text/ed002".
        int no = story.ending;

        string datafile = TEXTDIR + "ed" + string.Format("{0:000}", no);

        TextAsset txt = Resources.Load(datafile, typeof(TextAsset)) as TextAsset;

        IDictionary dict = Json.Deserialize(txt.text) as IDictionary;

        //パラメータ
        IDictionary opti = dict["option"] as IDictionary;
        IDictionary scene = opti["scene"] as IDictionary;
        story.bg_id = (BACKGROUND)ConvTo<int>(scene["bgId"]);
        story.place = ConvTo<string>(scene["place"]);
        // A fresh array is allocated with the current length, so clearAddMess must already be
        // non-null. All slots start as null. When clrAddMess is present, they are filled from it
        // and padded with empty strings. When it is absent, they stay null.
        story.clearAddMess = new string[story.clearAddMess.Length];
        if (opti.Contains("clrAddMess"))
        {
            IList add = opti["clrAddMess"] as IList;
            for (int i = 0; i < story.clearAddMess.Length; ++i)
            {
                if (i < add.Count)
                {
                    story.clearAddMess[i] = ConvTo<string>(add[i]);
                }
                else
                {
                    story.clearAddMess[i] = string.Empty;
                }
            }
        }

        // As with the opening, storyData is a dictionary here and only textData and othImg are
        // read.
        IList texts = (((dict["storys"] as IDictionary)["storyData"]) as IDictionary)["textData"] as IList;

        story.mess = new GlobalDataControl.STORY_MESS[texts.Count];

        int ckc = 0;
        foreach (IDictionary mess in texts)
        {
            story.mess[ckc] = new GlobalDataControl.STORY_MESS();
            story.mess[ckc].ch_id       = (CHARACTER)ConvTo<int>(mess["chId"]);
            story.mess[ckc].first_flag  = ConvTo<bool>(mess["firstFlag"]);
            story.mess[ckc].stand_flag  = ConvTo<bool>(mess["standFlag"]);
            story.mess[ckc].face_id     = (FACE)ConvTo<int>(mess["faceNo"]);
            story.mess[ckc].face_sub_id = (FACE)ConvTo<int>(mess["faceNoSub"]);
            story.mess[ckc].direction   = ConvTo<bool>(mess["dirFlag"]);
            story.mess[ckc].ms_id       = (CHARACTER)ConvTo<int>(mess["msId"]);
            story.mess[ckc].text        = explode<string>(ConvTo<string>(mess["mess"]));
            if (mess.Contains("othImg"))
            {
                string[] othertemp      = explode<string>(ConvTo<string>(mess["othImg"]));
                int k                   = int.Parse(othertemp[0]);
                story.mess[ckc].form[k]             = new GlobalDataControl.STORY_ITEM();
                story.mess[ckc].form[k].id          = (int)story.mess[ckc].ch_id;
                story.mess[ckc].form[k].light       = (float.Parse(othertemp[3]) / 100);
                story.mess[ckc].form[k].alpha       = (1 - (float.Parse(othertemp[4]) / 100));
                story.mess[ckc].form[k].x           = float.Parse(othertemp[5]);
                story.mess[ckc].form[k].y           = float.Parse(othertemp[6]);
                story.mess[ckc].form[k].z           = float.Parse(othertemp[2]);
                story.mess[ckc].form[k].scl_x       = image_control.getLayerScalePiece(int.Parse(othertemp[1]));
                story.mess[ckc].form[k].scl_y       = image_control.getLayerScalePiece(int.Parse(othertemp[1]));
                story.mess[ckc].form[k].scl_z       = 1f;
                story.mess[ckc].form[k].rot_x       = float.Parse(othertemp[7]);
                story.mess[ckc].form[k].rot_y       = float.Parse(othertemp[8]);
                story.mess[ckc].form[k].rot_z       = float.Parse(othertemp[9]);
            }
            ++ckc;
        }
        dict.Clear();
        dict = null;
		Resources.UnloadAsset(txt);
        txt = null;

        LoadBGImage(story.bg_id);
    }

    /// <summary>
    /// Clears the current background, then loads one texture per layer that ImageControl reports.
    /// The file name is two-digit (bg_no + 1) followed by the layer index, so bg_no 0 and layer 2
    /// give "Texture/BG/bg012". A missing texture is skipped and its layer is left unset.
    /// </summary>
    public void LoadBGImage(BACKGROUND bg_no)
    {
        image_control.initNowBGImage(bg_no);
        int layercount = image_control.getBGImageLayerCount(bg_no);
        for (int layer = 0; layer < layercount; ++layer)
        {
            string bgfile = BGDIR + "bg" + ((int)bg_no + 1).ToString("00") + layer;
            Texture2D tex = Resources.Load(bgfile, typeof(Texture2D)) as Texture2D;
            if (tex != null)
            {
                image_control.setNowBGImage((LAYER)layer, tex);
            }
            Resources.UnloadAsset(tex);
        }
    }

    /// <summary>
    /// 項目取得 IList(添字使用)
    /// </summary>
    /// <param name="tmpdict"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static object LoadObjectTypeFromKey(IList tmpdict, int key)
    {
        // A null list or any exception from the indexer, such as an out-of-range key, gives null.
        if (tmpdict == null) { return null; }

        object obj = null;
        try
        {
            obj = tmpdict[key];
        }
        catch
        {
            return null;
        }
        return obj;
    }

    /// <summary>
    /// 項目取得 IDictionary(ハッシュ使用)
    /// </summary>
    /// <param name="tmpdict"></param>
    /// <param name="hash"></param>
    /// <returns></returns>
    public static object LoadObjectTypeFromHash(IDictionary tmpdict, string hash)
    {
        // A null dictionary, a missing key, or any exception from the indexer gives null.
        if (tmpdict == null) { return null; }

        object obj = null;
        try
        {
            obj = tmpdict[hash];
        }
        catch
        {
            return null;
        }
        return obj;
    }

    /// <summary>
    /// IListオブジェクト取得
    /// </summary>
    public static IList LoadIListTypeFromJson(object loaddata)
    {
        // The input must be a string. Any other object fails the cast and returns null, as does
        // text that Json.Deserialize cannot turn into an object.
        if (loaddata == null) { return null; }
        IList tmpdict = null;
        try
        {
            string jsonstr = (string)loaddata;

            object jsonobj = Json.Deserialize(jsonstr);
            if (jsonobj == null) { return null; }
            tmpdict = LoadIListType(jsonobj);
        }
		catch 
		{
            return null;
        }
        return tmpdict;
    }
    /// <summary>
    /// An empty list is turned into null, just like a missing or non-list value, so callers cannot
    /// tell them apart. For example, "[]" and "5" both end up null from LoadIListTypeFromJson.
    /// </summary>
    public static IList LoadIListType(object tmpdict)
    {
        if (tmpdict == null) { return null; }
        IList loaddata = null;
        try
        {
            loaddata = tmpdict as IList;
            if (loaddata == null) { return null; }
            if (loaddata.Count < 1)
            {
                loaddata = null;
            }
        }
		catch 
		{
            return null;
        }
        return loaddata;
    }
    /// <summary>
    /// The element at key must be a non-empty dictionary, and its value under hash must be a
    /// non-empty list. Otherwise the result is null.
    /// </summary>
    public static IList LoadIListTypeFromKeyHash(IList tmpdict, int key, string hash)
    {
        if (tmpdict == null) { return null; }
        IDictionary maindict = LoadIDictionaryType(tmpdict[key]);
        if (maindict == null) { return null; }
        IList loaddata = null;
        try
        {
            loaddata = LoadIListType(maindict[hash]);
            if (loaddata == null) { return null; }
            if (loaddata.Count < 1)
            {
                loaddata = null;
            }
        }
		catch 
		{
            return null;
        }
        return loaddata;
    }

    /// <summary>
    /// IDictionaryオブジェクト取得
    /// </summary>
    public static IDictionary LoadIDictionaryTypeFromJson(object loaddata)
    {
        // This mirrors LoadIListTypeFromJson but expects the JSON to be an object rather than an
        // array.
        if (loaddata == null) { return null; }
        IDictionary tmpdict = null;
        try
        {
            string jsonstr = (string)loaddata;

            object jsonobj = Json.Deserialize(jsonstr);
            if (jsonobj == null) { return null; }
            tmpdict = LoadIDictionaryType(jsonobj);
        }
		catch 
		{
            return null;
        }
        return tmpdict;
    }
    /// <summary>
    /// Non-dictionaries and empty dictionaries both come back as null.
    /// </summary>
    public static IDictionary LoadIDictionaryType(object tmpdict)
    {
        if (tmpdict == null) { return null; }
        IDictionary loaddata = null;
        try
        {
            loaddata = tmpdict as IDictionary;
            if (loaddata == null) { return null; }
            if (loaddata.Count < 1)
            {
                loaddata = null;
            }
        }
		catch 
		{
            return null;
        }
        return loaddata;
    }
    /// <summary>
    /// The value under hash is passed through LoadIDictionaryType, so a missing, non-dictionary or
    /// empty value gives null.
    /// </summary>
    public static IDictionary LoadIDictionaryTypeFromHash(IDictionary tmpdict, string hash)
    {
        if (tmpdict == null) { return null; }
        IDictionary loaddata = null;
        try
        {
            loaddata = LoadIDictionaryType(tmpdict[hash]);
            if (loaddata == null) { return null; }
            if (loaddata.Count < 1)
            {
                loaddata = null;
            }
        }
		catch 
		{
            return null;
        }
        return loaddata;
    }
    /// <summary>
    /// This works like LoadIListTypeFromKeyHash, but the value under hash must be a non-empty
    /// dictionary.
    /// </summary>
    public static IDictionary LoadIDictionaryTypeFromKeyHash(IList tmpdict, int key, string hash)
    {
        if (tmpdict == null) { return null; }
        IDictionary maindict = LoadIDictionaryType(tmpdict[key]);
        if (maindict == null) { return null; }
        IDictionary loaddata = null;
        try
        {
            loaddata = LoadIDictionaryType(maindict[hash]);
            if (loaddata == null) { return null; }
            if (loaddata.Count < 1)
            {
                loaddata = null;
            }
        }
		catch 
		{
            return null;
        }
        return loaddata;
    }

    /// <summary>
    /// String
    /// </summary>
    public static string LoadStringType(object tmpdict)
    {
        // Convert.ToString maps a null object to an empty string, so this returns "" rather than
        // null for null input.
        string loaddata = null;
        try
        {
            loaddata = Convert.ToString(tmpdict);
        }
		catch 
		{
            loaddata = null;
        }
        return loaddata;
    }
    /// <summary>
    /// int
    /// </summary>
    public static int LoadIntType(object tmpdict)
    {
        // Null, a non-integer text such as "1.5", or an overflowing value all give 0. A number
        // stored as any numeric type still parses through its string form, so 12 gives 12.
        if (tmpdict == null) { return 0; }
        int loaddata = 0;
        try
        {
            loaddata = int.Parse(Convert.ToString(tmpdict));
        }
		catch 
		{
            return 0;
        }
        return loaddata;
    }
    /// <summary>
    /// String
    /// </summary>
    public static string LoadStringTypeFromKeyHash(IList tmpdict, int key, string hash)
    {
        // A key outside 0..Count-1, a non-dictionary element, or an empty or missing value under
        // hash all give null.
        if (tmpdict == null) { return null; }
        if (tmpdict.Count <= key) { return null; }
        if (key < 0) { return null; }
        string loaddata = null;
        try
        {
            IDictionary dict = tmpdict[key] as IDictionary;
            if (dict == null) { return null; }
            loaddata = Convert.ToString(dict[hash]);
            if ((loaddata == string.Empty) || (loaddata == null)) { return null; }
        }
        catch
        {
            return null;
        }
        return loaddata;
    }
    /// <summary>
    /// int
    /// </summary>
    public static int LoadIntTypeFromKeyHash(IList tmpdict, int key, string hash)
    {
        // Builds on LoadStringTypeFromKeyHash. Missing data and text that does not parse as an
        // integer both give 0, so 0 cannot be told apart from a stored zero.
        if (tmpdict == null) { return 0; }
        if (tmpdict.Count <= key) { return 0; }
        if (key < 0) { return 0; }
        int loaddata = 0;
        try
        {
            string temp = LoadStringTypeFromKeyHash(tmpdict, key, hash);
            if (temp == null) { return 0; }
            loaddata = int.Parse(temp);
        }
        catch
        {
            loaddata = 0;
        }
        return loaddata;
    }
}
