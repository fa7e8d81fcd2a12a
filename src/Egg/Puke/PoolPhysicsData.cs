namespace Egg.Puke
{
    /// <summary>
    /// How the surface of a puke pool waves: spring back, damping, spread to the neighbouring
    /// points and how hard a hit pushes it down.
    /// </summary>
    [System.Serializable]
    public class PoolPhysicsData
    {
        public float springconstant = 0.02f;
        public float damping = 0.04f;
        public float spread = 0.05f;
        public float hitForce = 0.005f;
    }
}
