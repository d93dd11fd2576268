namespace Fensavex.Framework.FSM
{
	/// <summary>
	/// Activity of a state, run on each update; returning false lets the transitions be evaluated.
	/// </summary>
	public delegate bool ActivityFsmDelegate();

	/// <summary>
	/// Called when the state is entered from the previous one.
	/// </summary>
	public delegate void EnterStateFsmDelegate(FSMNode node, FSMNode prevNode, object context);

	/// <summary>
	/// Called when the state is left for the next one.
	/// </summary>
	public delegate void LeaveStateFsmDelegate(FSMNode node, FSMNode nextNode, object context);

	/// <summary>
	/// Transition condition; on true the transition is taken with the given context.
	/// </summary>
	public delegate bool ConditionalFsmDelegate(out object context);
}
