/*
 * Keeps four separate growable lists of ints, floats, strings and bools, each addressed by index,
 * and converts them to and from one JSON object whose keys are "integer", "float", "string" and
 * "bool". Writing past the end of a list pads the gap with that type's default, and reading past
 * the end returns the default instead of throwing. Set replaces all four lists from text parsed by
 * MiniJSON, and ToJson writes all four back, emitting empty arrays too. So the output of ToJson
 * can be passed straight back into Set.
 */
using UnityEngine;
using System;

using System.Collections.Generic;
using System.Globalization;
using System.Text;

using MiniJSON;

public class DataList
{
    /// <summary>
    /// The four lists are independent: index 3 of the integers has no link to index 3 of the
    /// floats, and each list keeps its own count.
    /// </summary>
    private List<int> m_Integers = new List<int>();
    private List<float> m_Floats = new List<float>();
    private List<string> m_Strings = new List<string>();
    private List<bool> m_Bools = new List<bool>();

    /* ------------------------------------------------------------
        コンストラクタ
    ------------------------------------------------------------ */
    public DataList()
    {
    }

    /* ------------------------------------------------------------
        削除
    ------------------------------------------------------------ */
    public void Clear()
    {
        m_Integers.Clear();
        m_Floats.Clear();
        m_Strings.Clear();
        m_Bools.Clear();
    }

    /* ------------------------------------------------------------
        INTEGER型 / 登録
    ------------------------------------------------------------ */
    public void SetValue(int index, int value)
    {
        // A negative index is silently ignored, so nothing is stored and the list keeps its size.
        if (index < 0) { return; }

        // This grows the list to exactly index+1 entries when it is shorter. For example, with
        // Count 2, SetValue(5, 7) adds zeros at 2 to 5 and then sets slot 5 to 7, giving Count 6;
        // an index already in range adds nothing.
        for(int i=m_Integers.Count; i<=index; i++)
        {
            //足りない分だけ追加する
            m_Integers.Add(0);
        }

        m_Integers[index] = value;
    }

    /* ------------------------------------------------------------
        INTEGER型 / 登録済みの件数を取得
    ------------------------------------------------------------ */
    public int GetIntValueCount()
    {
        return m_Integers.Count;
    }


    /* ------------------------------------------------------------
        INTEGER型 / 指定した添字の値が登録済みかを取得
    ------------------------------------------------------------ */
    public bool IsExistIntValue(int index)
    {
        // True for any slot below Count, including slots filled by padding, so a padded 0 counts
        // as existing.
        return (m_Integers.Count > index);
    }


    /* ------------------------------------------------------------
        INTEGER型 / 参照
    ------------------------------------------------------------ */
    public int GetIntValue(int index)
    {
        // An index at or past Count gives 0, the same as a stored 0, so callers use
        // IsExistIntValue to tell the two apart.
        if (m_Integers.Count <= index) { return 0; }

        return m_Integers[index];
    }

    /* ------------------------------------------------------------
        FLOAT型 / 登録
    ------------------------------------------------------------ */
    public void SetValue(int index, float value)
    {
        if (index < 0) { return; }

        // Pads with 0.0f in the same way as the integer overload, so the float list reaches
        // index+1 entries.
        for (int i=m_Floats.Count; i<=index; i++)
        {
            //足りない分だけ追加する
            m_Floats.Add(0.0f);
        }

        m_Floats[index] = value;
    }

    /* ------------------------------------------------------------
        FLOAT型 / 登録済みの件数を取得
    ------------------------------------------------------------ */
    public int GetFloatValueCount()
    {
        return m_Floats.Count;
    }

    /* ------------------------------------------------------------
        FLOAT型 / 指定した添字の値が登録済みかを取得
    ------------------------------------------------------------ */
    public bool IsExistFloatValue(int index)
    {
        return (m_Floats.Count > index);
    }

    /* ------------------------------------------------------------
        FLOAT型 / 参照
    ------------------------------------------------------------ */
    public float GetFloatValue(int index)
    {
        if (m_Floats.Count <= index) { return 0.0f; }

        return m_Floats[index];
    }

    /* ------------------------------------------------------------
        STRING型 / 登録
    ------------------------------------------------------------ */
    public void SetValue(int index, string value)
    {
        if (index < 0) { return; }

        // Padding uses string.Empty. A null passed as value is stored as null, but ToJson writes
        // it as an empty string.
        for (int i=m_Strings.Count; i<=index; i++)
        {
            //足りない分だけ追加する
            m_Strings.Add(string.Empty);
        }

        m_Strings[index] = value;
    }

    /* ------------------------------------------------------------
        STRING型 / 登録済みの件数を取得
    ------------------------------------------------------------ */
    public int GetStringValueCount()
    {
        return m_Strings.Count;
    }

    /* ------------------------------------------------------------
        STRING型 / 指定した添字の値が登録済みかを取得
    ------------------------------------------------------------ */
    public bool IsExistStringValue(int index)
    {
        return (m_Strings.Count > index);
    }


    /* ------------------------------------------------------------
        STRING型 / 参照
    ------------------------------------------------------------ */
    public string GetStringValue(int index)
    {
        if (m_Strings.Count <= index) { return string.Empty; }

        return m_Strings[index];
    }


    /* ------------------------------------------------------------
        BOOL型 / 登録
    ------------------------------------------------------------ */
    public void SetValue(int index, bool value)
    {
        if (index < 0) { return; }

        // Padding uses false, so unset slots read back as false.
        for (int i=m_Bools.Count; i<=index; i++)
        {
            //足りない分だけ追加する
            m_Bools.Add(false);
        }

        m_Bools[index] = value;
    }

    /* ------------------------------------------------------------
        BOOL型 / 登録済みの件数を取得
    ------------------------------------------------------------ */
    public int GetBoolValueCount()
    {
        return m_Bools.Count;
    }

    /* ------------------------------------------------------------
        BOOL型 / 指定した添字の値が登録済みかを取得
    ------------------------------------------------------------ */
    public bool IsExistBoolValue(int index)
    {
        return (m_Bools.Count > index);
    }

    /* ------------------------------------------------------------
        BOOL型 / 参照
    ------------------------------------------------------------ */
    public bool GetBoolValue(int index)
    {
        if (m_Bools.Count <= index) { return false; }

        return m_Bools[index];
    }



    /* ------------------------------------------------------------
        JSONを設定
    ------------------------------------------------------------ */
    public void Set(string json)
    {

        // Clearing first means values from an earlier Set or SetValue never mix with the new JSON.
        // Null or empty text leaves every list empty.
        m_Integers.Clear();
        m_Floats.Clear();
        m_Strings.Clear();
        m_Bools.Clear();


        if (string.IsNullOrEmpty(json))
        {
            //JSONが無ければ初期化のみ
            return;
        }


        //現在のバージョンのものとして読み込む
        Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize (json);
        // If the parse result is null, all four lists stay empty. A missing key leaves only that
        // list empty.
        if (data != null)
        {
            //INTEGERISTを作る
            if (data.ContainsKey("integer"))
            {
                // Each key must map to a JSON array, or the cast fails.
                List<object> array = (List<object>)data["integer"];
                int count = array.Count;
                for (int i=0; i<count; i++)
                {
                    // The element is unboxed as long before narrowing to int, so it must be the
                    // boxed whole-number type the parser produces. A value beyond the int range
                    // wraps without an error, because the code is unchecked by default.
                    m_Integers.Add((int)(long)array[i]);
                }
            }


            //FLOATISTを作る
            if (data.ContainsKey("float"))
            {
                List<object> array = (List<object>)data["float"];
                int count = array.Count;
                for (int i=0; i<count; i++)
                {
                    // The element is unboxed as double. ToJson's E format always writes a decimal
                    // point, which keeps saved floats in that form.
                    m_Floats.Add((float)(double)array[i]);
                }
            }


            //STRINGISTを作る
            if (data.ContainsKey("string"))
            {
                List<object> array = (List<object>)data["string"];
                int count = array.Count;
                for (int i=0; i<count; i++)
                {
                    // A JSON null element is added to the list as a null string.
                    m_Strings.Add((string)array[i]);
                }
            }


            //BOOLISTを作る
            if (data.ContainsKey("bool"))
            {
                List<object> array = (List<object>)data["bool"];
                int count = array.Count;
                for (int i=0; i<count; i++)
                {
                    // Each element must be a JSON true or false so it unboxes as bool.
                    m_Bools.Add((bool)array[i]);
                }
            }
        }
    }



    /* ------------------------------------------------------------
        JSONを作成
    ------------------------------------------------------------ */
    public string ToJson()
    {
        // The JSON is built by hand, with the keys in a fixed order. For example, integers 3 and 5
        // with the other lists empty give {"integer":[3,5],"float":[],"string":[],"bool":[]}.
        StringBuilder json = new StringBuilder();
        json.Append("{");

        json.Append("\"integer\":[");
        if (m_Integers.Count > 0)
        {
            // The first item is written alone and each later one after a comma, so no trailing
            // comma appears.
            json.Append(m_Integers[0]);
            for (int i=1, e=m_Integers.Count; i<e; i++)
            {
                json.Append(",");
                json.Append(m_Integers[i]);
            }
        }
        json.Append("],");

        json.Append("\"float\":[");
        if (m_Floats.Count > 0)
        {
            // InvariantCulture keeps '.' as the decimal separator whatever the device locale. "E"
            // gives six decimals, so 1.5f becomes 1.500000E+000 and about seven significant digits
            // are kept.
            json.Append(string.Format(CultureInfo.InvariantCulture, "{0:E}", m_Floats[0]));
            for (int i=1, e=m_Floats.Count; i<e; i++)
            {
                json.Append(",");
                json.Append(string.Format(CultureInfo.InvariantCulture, "{0:E}", m_Floats[i]));
            }
        }
        json.Append("],");

        json.Append("\"string\":[");
        if (m_Strings.Count > 0)
        {
            // Each string is escaped and then wrapped in double quotes to form a JSON string
            // literal.
            json.Append("\"" + EscapeString(m_Strings[0]) + "\"");
            for (int i=1, e=m_Strings.Count; i<e; i++)
            {
                json.Append(",");
                json.Append("\"" + EscapeString(m_Strings[i]) + "\"");
            }
        }
        json.Append("],");

        json.Append("\"bool\":[");
        if (m_Bools.Count > 0)
        {
            // bool.ToString gives "True" or "False". Lowercasing turns these into the JSON
            // literals true and false.
            json.Append(m_Bools[0].ToString().ToLower());
            for (int i=1, e=m_Bools.Count; i<e; i++)
            {
                json.Append(",");
                json.Append(m_Bools[i].ToString().ToLower());
            }
        }
        json.Append("]");

        json.Append("}");

        return json.ToString();
    }

    /* ------------------------------------------------------------
        JSON文字列用にエスケープ
    ------------------------------------------------------------ */
    private static string EscapeString(string value)
    {
        // Null and empty input both become an empty string.
        if (string.IsNullOrEmpty(value)) { return string.Empty; }

        // Backslashes are doubled first, so the backslashes added by the later quote, newline,
        // return and tab replacements are not doubled again.
        return value.Replace("\\", "\\\\").Replace("\"", "\\\"")
            .Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
    }
}
