// Stand-in for JigLibX (JigLibX.Collision): one recorded contact between two skins.
namespace JigLibX.Collision
{
    /// <summary>
    /// A contact of this step between two skins, kept in both skins' Collisions lists.
    /// </summary>
    public class CollisionInfo
    {
        internal readonly CollisionSkin Skin0;
        internal readonly CollisionSkin Skin1;

        internal CollisionInfo(CollisionSkin skin0, CollisionSkin skin1)
        {
            Skin0 = skin0;
            Skin1 = skin1;
        }
    }
}
