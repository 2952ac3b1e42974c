// Stand-in for JigLibX (JigLibX.Collision): collision detection by testing every pair of skins.
using System.Collections.Generic;

namespace JigLibX.Collision
{
    /// <summary>
    /// Tests every skin of a moving body against every static skin (owner-less, inactive or immovable);
    /// two moving bodies do not collide with each other.
    /// </summary>
    public class CollisionSystemBrute : CollisionSystem
    {
        private readonly List<CollisionSkin> m_skins = new List<CollisionSkin>();

        public CollisionSystemBrute()
        {
        }

        public override void AddCollisionSkin(CollisionSkin collisionSkin)
        {
            if (!m_skins.Contains(collisionSkin))
            {
                m_skins.Add(collisionSkin);
            }
        }

        internal override void DetectAndResolve(int contactIterations)
        {
            foreach (CollisionSkin skin in m_skins)
            {
                skin.Collisions.Clear();
            }
            foreach (CollisionSkin mover in m_skins)
            {
                if (!mover.Moves)
                {
                    continue;
                }
                foreach (CollisionSkin other in m_skins)
                {
                    // mover.Moves is checked again because a callback may have stopped the body.
                    if (mover.Moves && !other.Moves && other.Owner != mover.Owner)
                    {
                        Contacts.Collide(mover, other, contactIterations);
                    }
                }
            }
        }
    }
}
