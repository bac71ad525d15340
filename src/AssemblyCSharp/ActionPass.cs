namespace AssemblyCSharp
{
	/// <summary>
	/// The actor lets its turn go by, paying its action point for it or not; the skipped turn shows
	/// over it.
	/// </summary>
	public class ActionPass : TurnAction
	{
		private bool m_visualizeTurn;

		public override bool VisualizeTurn { get { return m_visualizeTurn; } }

		public override void ReturnToPool(ActionManager actionManager)
		{
			actionManager.ActionPassPool.Free(this);
		}

		public override void Reset()
		{
			base.Reset();
			m_visualizeTurn = false;
		}

		public bool Initialize(IID actionId, Actor actor, bool usesActionPoint, bool visualizeTurn)
		{
			m_visualizeTurn = visualizeTurn;
			return initialize(actionId, actor, usesActionPoint ? ActionPointCost.One : ActionPointCost.None, Run.Blocking);
		}

		public override Status Start(ActionManager actionManager)
		{
			base.Start(actionManager);
			FloatyManager.Instance.NewText(Actor, FloatyManager.TextId.SkipTurn);
			return Status.Completed;
		}
	}
}
