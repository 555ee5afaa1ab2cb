/*
 * Holds five inspector-assigned arrays of scenario text assets, each starting with one empty slot,
 * behind read-only properties. The getters return the arrays themselves, so callers share and can
 * change the same elements.
 */
using UnityEngine;

/// <summary>
/// Lets the table be created as an asset from the editor's create menu.
/// </summary>
[CreateAssetMenu(menuName = "MyGame/Create ParameterTable", fileName = "ParameterTable")]
public class AdvParamTable : ScriptableObject
{
    [SerializeField]
    private TextAsset[] m_AdvMapScript = new TextAsset[1];

    [SerializeField]
    private TextAsset[] m_AdvMapCompleteScript = new TextAsset[1];

    [SerializeField]
    private TextAsset[] m_AdvMapWorldOpenScript = new TextAsset[1];

    [SerializeField]
    private TextAsset[] m_AdvIPMapScript = new TextAsset[1];

    [SerializeField]
    private TextAsset[] m_AdvMapTutorialScript = new TextAsset[1];

    public TextAsset[] AdvMapScript
    {
        get { return m_AdvMapScript; }
    }

    public TextAsset[] AdvMapCompleteScript
    {
        get { return m_AdvMapCompleteScript; }
    }

    public TextAsset[] AdvMapWorldOpenScript
    {
        get { return m_AdvMapWorldOpenScript; }
    }

    public TextAsset[] AdvIPMapScript
    {
        get { return m_AdvIPMapScript; }
    }

    public TextAsset[] AdvMapTutorialScript
    {
        get { return m_AdvMapTutorialScript; }
    }
}
