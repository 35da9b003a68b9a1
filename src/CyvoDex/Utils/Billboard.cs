/*
 * Each frame, turns the object to face Camera.main, which must exist.
 */
using UnityEngine;
namespace CyvoDex.Utils
{
	public class Billboard : MonoBehaviour
	{
		private void Update()
		{
			transform.LookAt(Camera.main.transform);
		}
	}
}
