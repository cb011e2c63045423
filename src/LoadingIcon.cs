using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spins the icon about its z axis at IconRotationSpeed degrees per second, following scaled time.
/// </summary>
public class LoadingIcon : MonoBehaviour
{
  public float IconRotationSpeed;
	
	void Start ()
  {
	}
	
	// Update is called once per frame
  void Update()
  {
    transform.Rotate(new Vector3(0.0f, 0.0f, Time.deltaTime * IconRotationSpeed));
  }
}
