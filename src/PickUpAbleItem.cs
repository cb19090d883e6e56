/*
 * Makes a collectible hover and spin in place. When the current player's object touches it, the
 * item credits a star, plays its particles, and stays hidden until Reset shows it again.
 */
using UnityEngine;

public class PickUpAbleItem : MonoBehaviour 
{
    public static GameObject current_player;

    ParticleSystem pfx;
    Collider sphere_collider;
    MeshRenderer gfx;

    Vector3 original_position;
    float timer;

	void Awake () 
    {
        pfx = GetComponentInChildren<ParticleSystem>();
        gfx = GetComponentInChildren<MeshRenderer>();
        sphere_collider = GetComponent<Collider>();
	}
	
	void Start () 
    {
        original_position = transform.position;
        // A random start phase keeps neighbouring items from bobbing in step.
        timer = Random.Range(0, Mathf.PI);
	}
	
	void Update () 
    {
        timer += Time.deltaTime * 2.0f;
        // The timer stays in [0, π) and advances at 2 radians per second, so one cycle lasts about
        // 1.57 s. Over that range the sine lifts the item from 0 to 0.5 units and back, and the
        // yaw goes from 0 to 360, so the wrap causes no visible jump.
        if (timer >= Mathf.PI)
            timer -= Mathf.PI;

        float offset = Mathf.Sin(timer) * 0.5f;
        transform.position = original_position + Vector3.up * offset;

        float lerp = Mathf.Lerp(0, 360, timer / Mathf.PI);
        transform.rotation = Quaternion.Euler(0, lerp, 0);
	}

    public void Reset()
    {
        gameObject.SetActive(true);
        sphere_collider.enabled = true;
        gfx.enabled = true;
    }

    void OnTriggerEnter(Collider coll)
    {
        GameObject other = coll.gameObject;

        if (other == current_player)
        {
            CarRun car_script = current_player.GetComponentInChildren<CarRun>();
            car_script.StarCollected();
            pfx.Play();
            sphere_collider.enabled = false;
            // The object stays active so its particles can play; only the collider and mesh are
            // switched off.
            gfx.enabled = false;
        }
    }
}
