/*
 * Runs a finite-state machine over named FSMNode objects. Callers queue transitions with
 * NavigateTo; each Update first applies every queued transition in order, calling OnLeave on the
 * outgoing node and OnEnter on the incoming one, and then updates whichever node is active.
 */
using System.Collections.Generic;

namespace Fensavex.Framework.FSM
{
	public class FSM
	{
		private Dictionary<string, FSMNode> _nodes;
		private Queue<TransitionNode> _transitionQueue;
		private FSMNode _activeNode;


		public FSM()
		{
			_nodes = new Dictionary<string, FSMNode>();
			_transitionQueue = new Queue<TransitionNode>();
			_activeNode = null;
		}

		#region Public Members

		public void AddNode(FSMNode node)
		{
			// Nodes are keyed by Name, so adding a second node with the same name throws.
			_nodes.Add(node.Name, node);
		}

		public void RemoveNode(string nodeName)
		{
			_nodes.Remove(nodeName);
		}

		public FSMNode GetNode(string nodeName)
		{
			// An unknown name throws KeyNotFoundException.
			return _nodes[nodeName];
		}

		public void NavigateTo(FSMNode node, object context)
		{
			// Nothing changes until the next Update; a null node leaves the machine with no active
			// node.
			_transitionQueue.Enqueue(new TransitionNode(node, context));
		}

		public void Update()
		{
			ProcessQueuedTransitions();
			if (_activeNode != null)
				_activeNode.Update();
		}
		#endregion
		#region Private Members
		private class TransitionNode
		{
			public FSMNode NextNode;
			public object Context;

			public TransitionNode(FSMNode nextNode, object context)
			{
				this.NextNode = nextNode;
				this.Context = context;
			}
		}

		public FSMNode ActiveNode
		{
			get { return _activeNode; }
			// Assigning here switches nodes without calling OnLeave or OnEnter.
			set { _activeNode = value; }
		}

		private void ProcessQueuedTransitions()
		{
			// Transitions queued from inside OnLeave or OnEnter are processed in this same loop
			// before the active node updates.
			while (_transitionQueue.Count > 0)
			{
				TransitionNode node = _transitionQueue.Dequeue();
				if(_activeNode != null)
					_activeNode.OnLeave(node.NextNode, node.Context);
				if(node.NextNode != null)
					node.NextNode.OnEnter(_activeNode, node.Context);
				_activeNode = node.NextNode;
			}
		}
		#endregion

	}
}
