using UnityEngine;

public class GrowthPushInit : MonoBehaviour
{
	private bool tokenSent = false;

	// set your APP ID & CREDENTIAL ID
	private string APP_ID = "YOUR_APP_ID";
	private string CREDENTIAL_ID = "YOUR_CREDENTIAL_ID";
    private string SENDER_ID = "YOUR_SENDER_ID";

    // Use this for initialization
    void Awake() {

		// Runs in Awake, before any Start, with the environment fixed to Production. Initialize
		// comes before the token request.
		GrowthPush.GetInstance().Initialize(APP_ID, CREDENTIAL_ID, GrowthPush.Environment.Production);
		GrowthPush.GetInstance().RequestDeviceToken(SENDER_ID);
	}
	
	// Update is called once per frame
	void Update () {
	}
}
