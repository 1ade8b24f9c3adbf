/*
 * Logs while the cursor is over this collider and destroys the object on a left click.
 */
using UnityEngine;

public class MouseOverTest : MonoBehaviour
{
   
    private void OnMouseOver()
    {
        Debug.Log("Kappa");
        if (Input.GetMouseButtonDown(0))
        {
            Destroy(gameObject);
        }
    }

}
