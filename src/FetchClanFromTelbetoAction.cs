/*
 * A Unity component whose Start and Update hooks are both empty.
 */
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using UnityEngine;

public class FetchClanFromTelbetoAction : MonoBehaviour
{
	void Start() {
	}

	void Update() {
	}
}
