// Stand-in for JigLibX (JigLibX.Collision): the collision callback's signature.
namespace JigLibX.Collision
{
    /// <summary>
    /// Called with (own skin, other skin) when a contact is found, before it is recorded; false drops it.
    /// </summary>
    public delegate bool CollisionCallbackFn(CollisionSkin skin0, CollisionSkin skin1);
}
