/*
 * Flies picked-up objects in two phases. First it moves them to a spot fixed in front of the
 * camera, growing them to _centreScale and turning them to the target's rotation. After a pause it
 * moves them to the UI target, scales them to _endScale and destroys them. Each Move starts one
 * coroutine and records the object in _moved, so OnDisable can clear up objects still in flight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PickUpAnimation : MonoBehaviour
{
    [SerializeField] float _delayInCentre = 0.5f;
    [SerializeField] float _moveToCentreSpeed = 10;
    [SerializeField] float _moveToUISpeed = 5;
    [SerializeField] float _scaleToCentreSpeed = 4;
    [SerializeField] float _scaleToUISpeed = 5;
    [SerializeField] Vector3 _endScale;
    [SerializeField] Vector3 _centreScale;
    Transform _ui;
    List<Transform> _moved = new List<Transform>();
    Camera _camera;

    void Awake()
    {
        _camera = Camera.main;
        _ui = transform;
    }
    public void Move(Transform trans, Transform target)
    {
        // _ui is shared, so every object still in flight heads for the target of the latest call.
        _ui = target;
        _moved.Add(trans);
        StartCoroutine(MoveCorutine(trans));
    }
    IEnumerator MoveCorutine(Transform trans)
    {
        // The spot sits at half the screen width and 62.5% of its height, one unit ahead of the
        // camera. It is kept in camera-local space, so it stays fixed while the object is parented
        // to the camera.
        var centrePosition = _camera.transform.InverseTransformPoint( _camera.ScreenToWorldPoint(new Vector3(Screen.width/2f, Screen.height/1.6f, 1f)));
        trans.SetParent(_camera.transform);
        if (trans != null)
        {
            while (Vector3.Distance(trans.localPosition, centrePosition) > 0.01f)
            {
                // A Lerp by speed times deltaTime closes a fixed share of the gap each frame. At
                // speed 10 and 60 fps that is about a sixth, so the approach slows as the object
                // nears the spot.
                trans.localPosition = Vector3.Lerp(trans.localPosition, centrePosition, _moveToCentreSpeed * Time.deltaTime);
                trans.localScale = Vector3.Lerp(trans.localScale, _centreScale, _scaleToCentreSpeed*2 * Time.deltaTime);
                trans.rotation = Quaternion.Lerp(trans.rotation, _ui.rotation, 8 * Time.deltaTime);
                yield return null;
            }
            yield return new WaitForSeconds(_delayInCentre);
            // Phase two works in world space and ends within 0.3 units instead of 0.01.
            while (Vector3.Distance(trans.position, _ui.position) > 0.3f)
            {
                trans.position = Vector3.Lerp(trans.position, _ui.position, _moveToUISpeed * Time.deltaTime);
                trans.localScale = Vector3.Lerp(trans.localScale, _endScale, _scaleToUISpeed * Time.deltaTime);
                yield return null;
            }
            _moved.Remove(trans);
            Destroy(trans.gameObject);
        }
    }

    void OnDisable()
    {
        // Every object still in flight is destroyed, as its coroutine stops with the others.
        foreach (var moved in _moved){
            if(moved != null) Destroy(moved.gameObject);
        }
        _moved.Clear();
        StopAllCoroutines();
    }
}
