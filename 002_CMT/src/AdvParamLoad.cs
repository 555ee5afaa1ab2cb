using UnityEngine;

public class AdvParamLoad : MonoBehaviour
{

    [SerializeField] private AdvParamTable textTable = null;

    /// <summary>
    /// ファイル名からTextAssetを探している
    /// </summary>
    /// <param name="_filename">ファイル名</param>
    /// <param name="_textasset">検索対象のTextAsset配列</param>
    /// <returns>見つかったTextAsset (無ければnull)</returns>
    private TextAsset SerchFileIndex(string _filename, TextAsset[] _textasset)
    {
        // Stays -1 unless a match is found, so -1 after the loop means "not found" and null is
        // returned.
        int index = -1;
        for (int i = 0; i < _textasset.Length; i++)
        {
            // Compares by exact asset name; the first match wins, so a duplicate name later in the
            // array is never returned. An empty slot in the array is skipped.
            if (_textasset[i] != null && _textasset[i].name == _filename)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            return null;
        }
        return _textasset[index];
    }

    /// <summary>
    /// Searches the tables in a fixed order (tutorial, IP, world open, complete, then general map
    /// scripts); a name present in several tables resolves to the earliest table.
    /// </summary>
    public TextAsset GetMapScript(string filename)
    {
        if (textTable == null)
        {
            Debug.LogError("Dont Find AdvText Asset!");
            return null;
        }
        TextAsset textData = null;
        textData = SerchFileIndex(filename, textTable.AdvMapTutorialScript);
        if (textData != null) return textData;
        textData = SerchFileIndex(filename, textTable.AdvIPMapScript);
        if (textData != null) return textData;
        textData = SerchFileIndex(filename, textTable.AdvMapWorldOpenScript);
        if (textData != null) return textData;
        textData = SerchFileIndex(filename, textTable.AdvMapCompleteScript);
        if (textData != null) return textData;
        textData = SerchFileIndex(filename, textTable.AdvMapScript);
        if (textData != null) return textData;

        return null;
    }

}
