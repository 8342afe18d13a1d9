namespace Core.ConstantTypes {
	/// <summary>
	/// Fixed render depths; a larger depth draws in front. Objects with auto depth sit at their y,
	/// so the flat floor things lie far below and the speech bubbles far above.
	/// </summary>
	public class DepthOrder {
		internal DepthOrder() {
			Track					= -290;
			Trigger					= Track + 10;
			WallShadow				= Trigger + 10;
			TeleportTargetFlat		= WallShadow + 10;
				TeleportTargetFlatGlow	= TeleportTargetFlat + 1;
			Torch					= TeleportTargetFlatGlow + 10;
			BelowShadow				= Torch + 10;
			Shadow					= BelowShadow + 10;
			DeadEnemies				= Shadow + 10;
			PushBlockDust			= DeadEnemies + 10;

			EnemyFlySmokeParticle	= 280;
			SpeechBubble			= 290;
		}

		public float Track { get; private set; }
		public float Trigger { get; private set; }
		public float WallShadow { get; private set; }
		public float TeleportTargetFlat { get; private set; }
		public float TeleportTargetFlatGlow { get; private set; }
		public float Torch { get; private set; }
		public float BelowShadow { get; private set; }
		public float Shadow { get; private set; }
		public float DeadEnemies { get; private set; }
		public float PushBlockDust { get; private set; }
		public float EnemyFlySmokeParticle { get; private set; }
		public float SpeechBubble { get; private set; }
	}
}
