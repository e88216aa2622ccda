/*
 * Component whose Start and Update hooks have empty bodies.
 */
using UnityEngine;

public class ReplicatorsRuin : MonoBehaviour
{
	private void Start()
	{
		
	}

	private void Update()
	{
		
	}
}
