/*
 * Moves a boss forward every frame and, while a player transform is set and the mesh is visible,
 * fires a three-bullet spread at most every 1.5 seconds. Start caches the renderer, and Update
 * removes the object when no renderer is held.
 */
using UnityEngine;

[System.Serializable]
public class Boss_js : MonoBehaviour {

    public GameObject bulletPrefab = null;
    public Renderer renderedMesh = null;
    public Transform playerTransform = null;
    /// <summary>
    /// Time of the last volley. Starting at zero lets the first volley fire once Time.time passes
    /// 1.5.
    /// </summary>
    private float bulletTimer = 0.0f;

    //Start with the renderer attached
    public void Start()
    {   //locate the mesh renderer
        if (this.GetComponent<Renderer>()) {
            renderedMesh = this.GetComponent<Renderer>();
        }
    }

	// Each frame update our state
    public void Update()
    {
        if(!renderedMesh) //if the boss mesh is blank, destroy and end everything.
        {
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            // Translate defaults to local space, so the boss moves 5 units per second along its
            // own forward axis.
            this.transform.Translate(Vector3.forward * 5.0f * Time.deltaTime);
            //If the player is near...
            if (playerTransform && renderedMesh.isVisible)
            {
                //Cool down Bullet check
                if((Time.time > bulletTimer + 1.5f))
                {
                    GameObject obj = (GameObject) Object.Instantiate(bulletPrefab, this.transform.position, Quaternion.identity);
                    obj.transform.LookAt(playerTransform);
                    obj.tag = "Enemy";
                    // The second and third bullets aim 10 units to either side of the player along
                    // world X, which gives the three-way spread.
                    obj = (GameObject) Object.Instantiate(bulletPrefab, this.transform.position, Quaternion.identity);
                    obj.transform.LookAt(new Vector3(playerTransform.position.x - 10, playerTransform.position.y, playerTransform.position.z));
                    obj.tag = "Enemy";
                    obj = (GameObject) Object.Instantiate(bulletPrefab, this.transform.position, Quaternion.identity);
                    obj.transform.LookAt(new Vector3(playerTransform.position.x + 10, playerTransform.position.y, playerTransform.position.z));
                    obj.tag = "Enemy";
                    // If the boss stays hidden, this timer keeps its old value, so a volley fires
                    // as soon as it is visible again and 1.5 seconds have passed.
                    bulletTimer = Time.time;
                }
            }
        }
    }
}
