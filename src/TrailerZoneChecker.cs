/*
 * Manages an instrument's parking zone. It shows or hides a highlight object and optional sprite
 * as trailers are plugged and unplugged, and reports when the tractor is inside its trigger. Start
 * subscribes to FieldsController's plug events and applies the hide-then-maybe-show pair
 * immediately and again three frames later. Trigger callbacks set TraktorNearTrailer, whose setter
 * refreshes the plug button.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrailerZoneChecker : MonoBehaviour
{
    private const string LAYER_NAME = "Player";
    private const string VEHICLE_NAME = "HeadTracktor";
    public GameObject trailerSprite;
    private SpriteRenderer _sr;
    private TraktorInstrument _instrument;

    private Field[] _fieldsRef;
    private Field _firstField;
    private GameObject _highlightObj;

    private void Start()
    {
        if (trailerSprite != null)
        {
            _sr = trailerSprite.GetComponent<SpriteRenderer>();
        }

        // The parent object must carry the TraktorInstrument whose type decides the highlight.
        _instrument = transform.parent.GetComponent<TraktorInstrument>();
        _highlightObj = transform.Find("HighlightTrailer").gameObject;

        _fieldsRef = GameManager.instance.fieldsController.farmFields;
        // A field named "Field" must exist, or First throws.
        _firstField = _fieldsRef.First(i => i.name == "Field");

        GameManager.instance.fieldsController.TrailerPluged += FieldsController_TrailerPluged;
        GameManager.instance.fieldsController.TrailerUnpluged += FieldsController_TrailerUnpluged;

        StartCoroutine(FirstCheck());
        // Running the plug handler and then the unplug handler first hides everything, then shows
        // it only if the conditions hold.
        FieldsController_TrailerPluged();
        FieldsController_TrailerUnpluged();
    }
    private IEnumerator FirstCheck()
    {
        yield return null;//итерации пропускают обновление спрайтов, подняли флаги на трактор и тп
        yield return null;
        yield return null;
        FieldsController_TrailerPluged();
        FieldsController_TrailerUnpluged();
    }

    private void FieldsController_TrailerUnpluged()
    {
        // The highlight appears when the first field requires this instrument's type and
        // missionLevel is under 10, or always in the Free regime. Every checker runs this whenever
        // any instrument is unplugged.
        if ((_fieldsRef.Length > 0 && 
            _firstField.fieldRequiresInstrument == _instrument.type && PlayerData.missionLevel < 10) || PlayerData.GameRegime == GameRegime.Free)
        {
            _highlightObj.SetActive(true);
            if (_sr != null) _sr.enabled = true;
        }
    }

    private void FieldsController_TrailerPluged()
    {
        _highlightObj.SetActive(false);
        if (_sr != null) _sr.enabled = false;
    }

    private void OnTriggerStay(Collider other)
    {
        // This fires each physics step while the tractor stays inside, so the plug button keeps
        // tracking its alignment as it turns.
        if (other.gameObject.name == VEHICLE_NAME)
        {
            GameManager.instance.fieldsController.TraktorNearTrailer = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == VEHICLE_NAME)
        {
            GameManager.instance.fieldsController.TraktorNearTrailer = false;
        }
    }
}
