/*
 * Spins the object steadily about the chosen axes, and can start it at a random angle and in a
 * random direction.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
	[SerializeField] bool _randomizeStartRotation = true;
	[SerializeField] float _rotationSpeed = 0;
	[SerializeField] bool _x = false, _y = false, _z = false;
    Transform _transform;

	private void OnEnable()
	{
		if(_randomizeStartRotation){
			// This runs on every enable, so each re-enable flips the spin direction with even
			// odds.
			_rotationSpeed = Random.Range(0, 2) == 0 ? -_rotationSpeed : _rotationSpeed;
		}
	}
    void Awake()
	{
		_transform = transform;
		if (_randomizeStartRotation){
			_transform.Rotate((_x ? Random.Range(0, 360) : 0), (_y ? Random.Range(0, 360) : 0), (_z ? Random.Range(0, 360) : 0));
		}		
	}
	
    void LateUpdate()
    {
		// The rate is _rotationSpeed times 10 degrees per second, so a speed of 3 turns each
		// enabled axis 30 degrees a second.
		_transform.Rotate(
			_x ? _rotationSpeed * Time.deltaTime * 10 : 0,
			_y ? _rotationSpeed * Time.deltaTime * 10 : 0,
			_z ? _rotationSpeed * Time.deltaTime * 10 : 0
		);
    }
}
