/*
 * Lets other code attach a callback and fire it through DoAction.
 */
using UnityEngine;

public class ItemActivator : MonoBehaviour
{
    public System.Action Activate;
    public bool active = false;

    public void DoAction()
    {
        if (Activate != null)
        {
            Activate();
        }
    }
}
