/*
 * Runs a card-stacking game where taps on the right edge spawn new pieces, taps elsewhere grab the
 * cards around the pointer or pan the camera, and a coroutine scores the stack. Update raycasts
 * from the pointer and stores the hit in the static hitCenter, which DraggableCard reads while
 * dragging. Grabbed cards get OnDown on press and OnUp on release through SendMessage. A press
 * stops the scoring coroutine, and a release restarts it after a delay. The floter object eases
 * toward the highest settled card and caps how high the camera may go.
 */
using UnityEngine;
using System.Collections;

public class MyRay : MonoBehaviour 
{
	public GameObject all;
	public GameObject vPref;
	public GameObject orPref;	
	public GameObject floter;
	/// <summary>
	/// The camera may sit at most this many units above floter.
	/// </summary>
	float panwApoFloter = 3.0f;
	public UILabel scoreLabel;
	public UILabel bestScoreLabel;
	public Material[] matList;
	float delayToStartFloter = .5f;
	Ray rayCenter;
	Ray rayDot;
	public static RaycastHit hitCenter;
	RaycastHit hitDot;
	Transform lastTran;
	/// <summary>
	/// Only layer 8 is hit by the pointer ray; layerMaskN, set in Start, is every other layer.
	/// </summary>
	LayerMask layerMask = 1 << 8;
	LayerMask layerMaskN;
	public static Vector3 relPos;
    bool panMode;
    Vector3 mouseOld;
    Vector3 panTra;
    Vector3 fp;
    Vector3 v3;
    int finaleScore;
    int bestScore;
    /// <summary>
    /// One is added per renderer of each spawned piece, and the total is taken off the score.
    /// </summary>
    float noOfCardsOnShene;
	
    /// <summary>
    /// Starts at 2.7 and is only ever raised, to the height of the highest slow card.
    /// </summary>
    float maxY = 2.7f;
    float xMeta;
    float yMeta;
    float diaf;
    float touchDiam = 10f;

    void Start() 
	{
		setAllHJs();
		layerMaskN = ~layerMask;		
		rids = all.GetComponentsInChildren<Rigidbody> ();
		
		StartCoroutine (everySec ());
	}
	
	/// <summary>
	/// Every half second this raises maxY from the settled cards and scores the result. For
	/// example, maxY 3.5 with 4 counted renderers gives 35 - 4 = 31.
	/// </summary>
	IEnumerator everySec()
	{
		while (true) 
		{
			int noOfLowVel = 0;
			foreach (Rigidbody rid in rids) 
			{
				if (rid.gameObject.GetComponent<DraggableCard>().hasLowVelosityForEnoughTime)
				{
                    if (rid.position.y > maxY) maxY = rid.position.y;
                    noOfLowVel++;
				}
			}
            finaleScore = Mathf.RoundToInt((maxY * 10) - noOfCardsOnShene);
			scoreLabel.text = finaleScore.ToString();
			// Best is read before it is updated, so the label shows the earlier best until the
			// next tick.
			bestScore = PlayerPrefs.GetInt("best");
            if (finaleScore > bestScore)
            {
                PlayerPrefs.SetInt("best", finaleScore);
            }
            bestScoreLabel.text = "my best score: " + bestScore;
            yield return new WaitForSeconds (.5f);
		}
	}

	void SetRandomMaterial(GameObject newV)
	{
		Renderer[] rendererList = newV.GetComponentsInChildren<Renderer> ();
		foreach (Renderer render in rendererList) 
		{
			int iMat = Random.Range (0, matList.Length);
			// Each renderer gets its own random material.
			render.renderer.material = matList[iMat];
            noOfCardsOnShene++;
		}
	}

	void Update()
	{
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }
        fp = floter.transform.position;
        diaf = (maxY - fp.y);
        // Floter moves 0.6% of its gap to maxY per frame, so a gap of 1 lifts it 0.006.
        fp.y += diaf * .006f;
        floter.transform.position = fp;
        
        if (Camera.main.transform.position.y > fp.y + panwApoFloter)
            Camera.main.transform.Translate(0, (fp.y + panwApoFloter) - Camera.main.transform.position.y, 0);

        rayCenter = Camera.main.ScreenPointToRay(Input.mousePosition);
		
		if (Input.GetMouseButtonDown(0))
        {
			StopAllCoroutines();
			
			// Taps in the rightmost 15% of the screen spawn pieces: the top quarter spawns orPref,
			// and the band from half to three quarters height spawns vPref.
			if (Input.mousePosition.x > Screen.width * .85f)
			{
				if (Input.mousePosition.y > Screen.height *.5f)
				{
					
					if (Input.mousePosition.y > Screen.height * .75f)
					{
						if (Physics.Raycast(rayCenter, out hitCenter, 100, layerMask))
						{
							var newV = Instantiate(orPref, hitCenter.point, Quaternion.identity);
							SetRandomMaterial(newV as GameObject);
							(newV as GameObject).transform.parent = all.transform;
							// Springs are reapplied and rids refreshed so the new piece's hinges
							// and body are included.
							setAllHJs();
							rids = all.GetComponentsInChildren<Rigidbody> ();
						}
					}
					else
					{
						if (Physics.Raycast(rayCenter, out hitCenter, 100, layerMask))
						{
							var newV = Instantiate(vPref, hitCenter.point, Quaternion.identity);
							SetRandomMaterial(newV as GameObject);
							(newV as GameObject).transform.parent = all.transform;
							setAllHJs();
							rids = all.GetComponentsInChildren<Rigidbody> ();
						}
					}
				}
			}	
			
			// A new list is made on each press, and the release sends OnUp only to the cards in
			// it.
			listOfCardsHitedC = new System.Collections.Generic.List<GameObject>();
			
			if (Physics.Raycast (rayCenter, out hitCenter, 100, layerMask)) 
			{
				

				
				// Two rings of rays, touchDiam and half touchDiam pixels around the pointer, each
				// about 629 samples, gather distinct non-grd objects off layer 8.
				for (float f = 0; f < 2 * 3.1415f; f += 0.01f) 
				{
					v3 = Input.mousePosition;
					v3.x += Mathf.Cos (f) *touchDiam;
					v3.y += Mathf.Sin (f) *touchDiam;
					
					rayDot = Camera.main.ScreenPointToRay (v3);
					
					if (Physics.Raycast (rayDot, out hitDot, 100, layerMaskN)) 
					{
						if (hitDot.transform.tag != "grd") 
                        {
							if (!listOfCardsHitedC.Contains (hitDot.transform.gameObject))
								listOfCardsHitedC.Add (hitDot.transform.gameObject);
						}
					}
				}
				for (float f = 0; f < 2 * 3.1415f; f += 0.01f) 
				{
					v3 = Input.mousePosition;
					v3.x += Mathf.Cos (f) *touchDiam/2;
					v3.y += Mathf.Sin (f) *touchDiam/2;
					rayDot = Camera.main.ScreenPointToRay (v3);
					
					if (Physics.Raycast (rayDot, out hitDot, 100, layerMaskN)) 
					{
						if (hitDot.transform.tag != "grd") 
                        {
							if (!listOfCardsHitedC.Contains (hitDot.transform.gameObject))
								listOfCardsHitedC.Add (hitDot.transform.gameObject);
						}
					}
				}
			}
			Debug.Log(">>"+listOfCardsHitedC.Count);
            if (listOfCardsHitedC.Count > 0)
            {
                panMode = false;
                foreach (GameObject go in listOfCardsHitedC)
                {
                    go.SendMessage("OnDown", hitCenter.point, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                panMode = true;
            }
		}
        else if (Input.GetMouseButton(0)) 
        {
            if (Physics.Raycast(rayCenter, out hitCenter, 100, layerMask))
			{

			}

            if (panMode)
            {
                // The pan is this frame's pointer delta, reversed and scaled so a full-screen drag
                // moves 15 units, with the camera kept to y 4 up to floter plus 3, and x -20 to
                // 20.
                panTra = mouseOld - Input.mousePosition;
                panTra.x *= 15f / Screen.width ;
                panTra.y *= 15f / Screen.height;
                panTra.z *= .1f;
                yMeta = Camera.main.transform.position.y + panTra.y;
                xMeta = Camera.main.transform.position.x + panTra.x;
                if (yMeta < 4)
                    panTra.y = 4 - Camera.main.transform.position.y;
                if (yMeta > fp.y + panwApoFloter)
                    panTra.y = fp.y + panwApoFloter - Camera.main.transform.position.y;
                if (xMeta < -20)
                    panTra.x = -20 - Camera.main.transform.position.x;
                if (xMeta > 20)
                    panTra.x = 20 - Camera.main.transform.position.x;

                Camera.main.transform.Translate(panTra, Space.World);
            }
        }
        else if (Input.GetMouseButtonUp(0)) 
        {
            foreach (GameObject go in listOfCardsHitedC)
            {
                go.SendMessage("OnUp", SendMessageOptions.DontRequireReceiver);
            }
			StartCoroutine(delayCanMesure());
            isNewObj = false;
        }

        // Stored every frame so the pan delta covers one frame only.
        mouseOld = Input.mousePosition;
	}
	/// <summary>
	/// Scoring resumes after delayToStartFloter seconds unless a new press stops it first.
	/// </summary>
	IEnumerator delayCanMesure()
	{
		yield return new WaitForSeconds(delayToStartFloter);
		StartCoroutine (everySec());
	}
	Rigidbody[] rids;
	bool isNewObj;
	System.Collections.Generic.List<GameObject> listOfCardsHitedC;

	/// <summary>
	/// Gives every hinge joint under all a spring of strength 500, with the other spring fields
	/// left at their defaults.
	/// </summary>
	void setAllHJs()
	{
		HingeJoint[] hjs = all.GetComponentsInChildren<HingeJoint>();
		
		foreach (HingeJoint hj in hjs) 
		{
			JointSpring spr = new JointSpring();
			spr.spring = 500;
			hj.spring = spr;
		}
	}
	
	public void OnRestartButton()
	{
		Debug.Log (">OnRestartButton>");
		// Reloading scene 0 resets all of this state, while the best score stays in PlayerPrefs.
		Application.LoadLevel (0);
	}
}
