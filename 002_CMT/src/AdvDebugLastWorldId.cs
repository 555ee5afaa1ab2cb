/*
 * Keeps a debug world id, starting at 1, that a text field edits; only positive whole numbers are
 * accepted, and any other entry is overwritten with the kept id.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvDebugLastWorldId : SingletonMonoBehaviour<AdvDebugLastWorldId>
{
    [SerializeField] InputField m_IdInputField;
    private int m_LastWorldId = 1;
    public int LastId { get { return m_LastWorldId; } }

    protected override void Initialize()
    {
        m_LastWorldId = 1;
        if (m_IdInputField != null)
        {
            m_IdInputField.text = m_LastWorldId.ToString();
        }
    }

    protected override void Release()
    {

    }

    public void OnEndEdit(string text)
    {
        int workValue = 0;
        if (int.TryParse(text, out workValue) && workValue > 0)
        {
            m_LastWorldId = workValue;
        }
        // A failed parse leaves workValue at 0 while the kept id is at least 1, so "-3" or "abc"
        // puts the previous id back into the field.
        if (m_LastWorldId != workValue && m_IdInputField != null)
        {
            m_IdInputField.text = m_LastWorldId.ToString();
        }
    }
}
