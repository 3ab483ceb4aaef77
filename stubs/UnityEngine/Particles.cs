// Stand-in for Unity's legacy particles (ParticleEmitter, ParticleAnimator, Particle): inert
// holders of their settings, nothing is simulated.
namespace UnityEngine
{
	public struct Particle
	{
		public Color color;
		public float size;
	}

	public class ParticleEmitter : Component
	{
		Particle[] list = new Particle[0];

		public bool enabled = true, emit = true;
		public float minSize, maxSize, minEnergy, maxEnergy;
		public Vector3 localVelocity;

		// As Unity: a copy of the live particles; setting it replaces them.
		public Particle[] particles { get => (Particle[])list.Clone(); set => list = (Particle[])value.Clone(); }

		public void ClearParticles() => list = new Particle[0];
		public void Emit() { }
		public void Simulate(float deltaTime) { }
	}

	public class ParticleAnimator : Component
	{
		public float sizeGrow;
	}
}
