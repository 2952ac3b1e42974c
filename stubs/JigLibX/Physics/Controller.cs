// Stand-in for JigLibX (JigLibX.Physics): game code run inside each physics step.
namespace JigLibX.Physics
{
    /// <summary>
    /// Once enabled, UpdateController runs at the start of every PhysicsSystem.Integrate step, before the
    /// bodies move, so the forces it adds act in that step.
    /// </summary>
    public abstract class Controller
    {
        protected Controller()
        {
        }

        public abstract void UpdateController(float dt);

        /// <summary>Registers the controller with PhysicsSystem.CurrentPhysicsSystem.</summary>
        public void EnableController()
        {
            PhysicsSystem.CurrentPhysicsSystem.AddController(this);
        }
    }
}
