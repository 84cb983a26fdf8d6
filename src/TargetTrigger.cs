/*
 * Caches the parent's CheckpointLogic at start and reacts when a collider tagged PlayerBox enters
 * this trigger.
 */
using UnityEngine;

public class TargetTrigger : MonoBehaviour
{
    private CheckpointLogic logic;
    void Start()
    {
        // Throws if this object has no parent.
        logic = transform.parent.GetComponent<CheckpointLogic>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "PlayerBox")
        {

        }
    }
}
