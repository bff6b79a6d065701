/*
 * Moves a card with the pointer between the OnDown and OnUp messages that MyRay sends, and flags
 * the card once it has stayed slow long enough for MyRay's score loop to count it.
 */
using UnityEngine;

public class DraggableCard : MonoBehaviour
{
	public bool hasLowVelosityForEnoughTime;
	bool isK;
	Vector3 startRelPos;

	void Start()
	{


	}

	void OnDown (Vector3 startPos)
	{
		rigidbody.isKinematic = true;
		rigidbody.useGravity=false;
		isK=true;
		startRelPos = startPos -transform.position;
	}

	void OnUp ()
	{
		rigidbody.isKinematic = false;
		rigidbody.useGravity=true;
		rigidbody.freezeRotation=false;
		isK=false;
	}

	void Update() 
	{
		if (isK)
			if (Input.GetMouseButton(0))
			{
				// Each frame this closes 10% of the gap to the shared pointer hit point minus the
				// grab offset, so the card keeps its grabbed spot and trails the pointer smoothly.
				transform.position = Vector3.Lerp(transform.position, MyRay.hitCenter.point -startRelPos, 0.1f);
			}
		
		if (rigidbody.velocity.magnitude < 1f)
		{
			t += Time.deltaTime;
			// t adds up seconds spent below speed 1, and any faster frame resets it, so the flag
			// needs 1.2 unbroken slow seconds.
			if (t > 1.2f) hasLowVelosityForEnoughTime = true; 
			
		} else {
			t = 0;
			hasLowVelosityForEnoughTime = false;
		}
	}
	
	void FixedUpdate() 
	{}
	float t;
}
