/*
 * Marks an object as an instrument of a given type. In Start it saves the ConfigurableJoint's
 * connected anchor, which FieldsController writes back when plugging. When enabled, it waits one
 * frame; if it has no joint and sits under the player's transform, it becomes the fields
 * controller's current instrument.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class TraktorInstrument : MonoBehaviour
{
    public TraktorInstrumentType type;

    /* Инструмент который опускаем/поднимаем камнем вниз вверх
     * имеет это значение установленным на вниз.
     */
    [HideInInspector]
    public Vector3 jointConnectedAnchorSettings;

    private void Start()
    {
        var joint = GetComponent<UnityEngine.ConfigurableJoint>();
        if (joint)
        {
            // The anchor is read once at Start, so later changes to the joint are not recorded.
            jointConnectedAnchorSettings = GetComponent<ConfigurableJoint>().connectedAnchor;
        }
    }

    private void OnEnable()
    {
        StartCoroutine(ChangeInstrument());
    }

    private void BlockInstrument()
    {
        // Only a dynamic body is frozen. It stays kinematic for one second and is released only if
        // the current instrument has the same type.
        if (!GetComponent<Rigidbody>().isKinematic)
        {
            StartCoroutine(BlockInstrumentCr());
        }
    }

    private IEnumerator BlockInstrumentCr()
    {
        GetComponent<Rigidbody>().isKinematic = true;
        yield return new WaitForSeconds(1);
        if (GameManager.instance.fieldsController.currentInstrument.type == type)
            GetComponent<Rigidbody>().isKinematic = false;
    }

    private IEnumerator ChangeInstrument()
    {
        yield return null;
        // Instruments without a joint that sit under the player's hierarchy are selected directly
        // instead of by plugging.
        if (GetComponent<ConfigurableJoint>() == null && transform.IsChildOf(GameManager.instance.playerTransform))
        {
            GameManager.instance.fieldsController.ChangeInstrument(type);
        }
    }
}
