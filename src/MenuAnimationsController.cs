using UnityEngine;

public class MenuAnimationsController : MonoBehaviour 
{
    public Animator zuper;

    private string lastZuperAnim = "Ping";
	
	// Use this for initialization
	void Start () 
    {
	
	}

    public void ZuperPressed()
    {
        // Flips between the two triggers, so the first tap fires "Pong".
        lastZuperAnim = lastZuperAnim == "Ping" ? "Pong" : "Ping";
        zuper.SetTrigger(lastZuperAnim);
    }
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
