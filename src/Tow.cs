/*
 * Remembers the last object tagged CarToEvacuate that entered this trigger, clearing it only when
 * that same object leaves.
 */
using UnityEngine;

public class Tow : MonoBehaviour {

	public GameObject carToEvacuate;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "CarToEvacuate")
        {
            carToEvacuate = other.gameObject;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "CarToEvacuate" && other.gameObject == carToEvacuate)
        {
            carToEvacuate = null;
        }
    }
}
