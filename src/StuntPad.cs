/*
 * On trigger entry, a collider tagged Player or Opponent with a CarRun gets ActivateStunt called
 * with is_start_point.
 */
using UnityEngine;

public class StuntPad : MonoBehaviour
{
    public bool is_start_point = true;

    private void OnTriggerEnter(Collider coll)
    {
        // Only the entering collider's own object is checked for the tag and CarRun, not its
        // parents.
        GameObject root = coll.gameObject;
        if (root.CompareTag("Player") || root.CompareTag("Opponent"))
        {
            CarRun cr = root.GetComponent<CarRun>();
            if (cr != null)
                cr.ActivateStunt(is_start_point);
        }
    }
}
