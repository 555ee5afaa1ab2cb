/*
 * Keeps one persistent debug object that passes its inspector message settings to ShowMessage and
 * drives its update and drawing each frame. The game runs eight times faster while Left Control is
 * held. A second instance destroys itself in Awake, so only the first one survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class IPMapDebug : MonoBehaviour
{
	public Dictionary<int, List<int>> IPMapStageIDAndUnlockObjID = new Dictionary<int, List<int>>();
	public static IPMapDebug Instance
	{
		get;
		private set;
	}


	public GUIStyle messageStyle;
	public Rect messageRect;
	public float messageIntervalSize;
	public float messageStartY;


	public int TestClearStageID;
	// Use this for initialization
	void Awake()
	{
		if(Instance != null)
		{
			GameObject.Destroy(this.gameObject);
			return;
		}
		Instance = this;
		GameObject.DontDestroyOnLoad(this.gameObject);

		// Fills keys 1 through 98, and each key maps to a one-element list holding the same
		// number.
		for(int lp = 1; lp < 99; lp++)
		{
			IPMapStageIDAndUnlockObjID.Add(lp, new List<int>() { lp });
		}

	}

	void Start()
	{
		ShowMessage.IntervalSize = messageIntervalSize;
		ShowMessage.style = messageStyle;
		ShowMessage.rect = messageRect;
	}
	void OnGUI()
	{
		ShowMessage.OnGUI(messageStartY);
	}

	// Update is called once per frame
	void Update()
	{
		ShowMessage.Update();



		if(Input.GetKey(KeyCode.LeftControl))
		{
			Time.timeScale = 8.0f;
		}
		else
		{
			Time.timeScale = 1.0f;
		}
	}
}
