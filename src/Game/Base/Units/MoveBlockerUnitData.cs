/*
 * Player-side data for a blocker that never moves, attacks or scores, and never holds effects.
 */
namespace Game.Base.Units
{
	internal class MoveBlockerUnitData : PlayerUnitData
	{
		/// <summary>
		/// Level 0 lies outside the 1–3 cases handled by PlayerUnitData's scoring, so Scores and
		/// AttackValue are overridden here to return 0.
		/// </summary>
		public MoveBlockerUnitData () : base (Color.NONE, 0, 0)
		{
		}

		public override int Scores {
			get { return 0; }
		}

		public override int AttackValue {
			get { return 0; }
		}

		public override bool CanAttack ()
		{
			return false;
		}

		/// <summary>
		/// Effects are discarded, which keeps HasEffect consistently false.
		/// </summary>
		public override void AddEffect (PlayerUnitEffect effect)
		{
		}

		public override bool HasEffect (PlayerUnitEffect effect)
		{
			return false;
		}

		public override bool CanMove ()
		{
			return false;
		}
	}
}
