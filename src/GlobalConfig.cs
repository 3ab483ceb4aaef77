/*
 * Holds build and balance version numbers, both 1 by default, plus a test-server flag.
 */
using UnityEngine;
[System.Serializable]
public class GlobalConfig : ScriptableObject {
	public float build_ver;
	public float balance_ver;
	public bool test_server;

	public GlobalConfig() {
		build_ver = 1f;
		balance_ver = 1f;
	}
}
