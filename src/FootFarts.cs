/*
 * Spawns the fart prefab at this transform and plays a footstep sound for the surface underneath.
 * A 0.25-long ray cast downward from 0.1 above the foot, on the Default layer, picks the dirt or
 * grass event from the hit object's tag. Other tags play nothing.
 */
using UnityEngine;

public class FootFarts : MonoBehaviour
{
    public GameObject fart;
    public void FootFart()
    {
        Instantiate(fart, transform.position, transform.rotation);
        RaycastHit hit;
        Physics.Raycast(transform.position + new Vector3(0, 0.1f, 0), Vector3.down, out hit, 0.25f, 1 << LayerMask.NameToLayer("Default"));
        if (hit.collider != null)
        {
            if (hit.transform.tag == "dirt")
            {

                // Play some type of sound
                FMODUnity.RuntimeManager.PlayOneShot("event:/Dirt Footstep", transform.position);
            }
            if (hit.transform.tag == "ground")
            {

                // Play some type of sound
                FMODUnity.RuntimeManager.PlayOneShot("event:/Grass Footstep", transform.position);
            }
        }
    }
}
