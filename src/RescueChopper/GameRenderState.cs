using Microsoft.Xna.Framework;
using CyreDex.Camera;
using RescueChopper.Missions;
using System.Collections.Generic;

namespace RescueChopper
{
	/// <summary>
	/// All the state required to render the game, store this class as
	/// part of a save game system to save the game at any point
	/// </summary>
	public class GameRenderState
	{
		
		/// <summary>
		/// Public fields, filled per frame by the caller; the game over screen sets only
		/// RotorRotationSpeed.
		/// </summary>
		public ChopperController ChopperController;

		public Matrix ChopperWorldMatrix;

		public float RotorRotationSpeed;
		
        public List<Mission> MissionInRange;
        public Mission ActiveMission;
	}
}
