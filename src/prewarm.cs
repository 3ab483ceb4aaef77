/*
 * Fast-forwards this object's particle emitter five seconds on Awake so it starts already
 * populated.
 */
using System;
using UnityEngine;

[Serializable]
public class prewarm : MonoBehaviour
{
	public void Awake() // Use this for initialization
	{
		ParticleEmitter emitter = GetComponent("ParticleEmitter") as ParticleEmitter;

		emitter.Simulate(5);
	}

	public void Main()
	{
	}
}
