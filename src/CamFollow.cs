/*
 * Each frame, keeps the camera a fixed distance behind the target along world Z. It eases its
 * height toward the target's height plus an offset and turns to look at the target.
 */
using UnityEngine;

public class CamFollow : MonoBehaviour {
    public GameObject Unit;
    public float height = 5, heightDamping = 2, rotationDamping = 3;
    public float distance = 10;

    private float wantedRotationAngleY, wantedHeight, currentRotationAngleY,currentRotationAngleX,currentRotationAngleZ, currentHeight;

	// Use this for initialization
	void Start () {
	    
	}
	
	// LateUpdate is called once per frame
	void LateUpdate () {
        if (!Unit)
            return;

        wantedRotationAngleY = Unit.transform.eulerAngles.y;
        wantedHeight = Unit.transform.position.y + height;

        currentRotationAngleY = transform.eulerAngles.y;
        currentHeight = transform.position.y;

        // Y is forced to 0 and X and Z are never assigned, so the rotation below is identity and
        // the offset ignores the target's heading.
        currentRotationAngleY = 0;

        // Closes the fraction heightDamping*deltaTime of the gap each frame, so with 2 and a 0.02
        // second frame it moves 4% of the way.
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        Quaternion currentRotation = Quaternion.Euler(currentRotationAngleX, currentRotationAngleY, currentRotationAngleZ);

        transform.position = Unit.transform.position;
        transform.position -= currentRotation * Vector3.forward * distance;

        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        transform.LookAt(Unit.transform);
	}
}
