/*
 * Turns the object every frame to face along the line from the main camera to it, on the chosen
 * axes only.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    [SerializeField] Vector3 _lookAxis = new Vector3(0, 0, 0);
    Camera _main;
    Transform _this;

    void OnEnable()
    {

        _this = GetComponent<Transform>();
        _main = Camera.main;
    }

    void Update()
    {
        if (_this != null && _main != null)
        {
            var look = (Quaternion.LookRotation(_this.position - _main.transform.position).eulerAngles);
            // A _lookAxis component of zero lets that axis follow the look rotation, and any other
            // value keeps the current angle. The default (0,0,0) follows on all three axes.
            _this.rotation = Quaternion.Euler(new Vector3(
                _lookAxis.x == 0 ? look.x : _this.rotation.eulerAngles.x,
                _lookAxis.y == 0 ? look.y : _this.rotation.eulerAngles.y,
                _lookAxis.z == 0 ? look.z : _this.rotation.eulerAngles.z));
        }
    }
}
