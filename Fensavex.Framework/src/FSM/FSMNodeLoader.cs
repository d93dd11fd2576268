/*
 * Builds a state machine from an fsm element in two passes. The first pass creates the instance
 * named by the type attribute and registers it as a variable. It turns each node child into an
 * FSMNode whose three callbacks come from named variables, and hands every other child back to the
 * scheme loader. The second pass reads each state's transitions, which refer to states by id, so
 * it can only run once all states exist. Finally the startNode attribute, if present and known,
 * picks the state to navigate to.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using Fensavex.Framework.Core;

namespace Fensavex.Framework.FSM
{
    public class FSMNodeLoader : BaseNodeLoader
    {
        public FSMNodeLoader(GameScheme schemeLoader)
            : base(schemeLoader)
        {
        }

        public override bool CanLoadNode(XmlNode node)
        {
            return "fsm" == node.Name;
        }
        public override object LoadNode(XmlNode node, object parent)
        {
            object fsmObject = null;

            Type objectType = GetNodeType(node);
            if (objectType != null)
            {
                // The type needs a public parameterless constructor for Activator.CreateInstance.
                fsmObject = Activator.CreateInstance(objectType);
                
                // assign instance to variable
                AssignObjectToVariable(node, parent, fsmObject);

                // load states and other objects
                for (int i = 0; i < node.ChildNodes.Count; ++i)
                {
                    XmlNode childNode = node.ChildNodes[i];
                    if (IsFSMNodeChild(childNode))
                    {
                        // The as cast gives null if the type attribute names a class that is not
                        // an FSM.
                        LoadFSMNode(childNode, fsmObject as FSM);
                    }
                    else
                    {
                        // Non-state children, such as objects, load with the FSM as their parent.
                        _schemeLoader.LoadObjectFromNode(childNode, fsmObject);
                    }
                }
                
                // Transitions are patched only after the loop above has added every state, since a
                // condition may target a state declared later in the document.
                PatchFSMNodesTransitions(node, fsmObject as FSM);
                AssignStartNode(node, fsmObject as FSM);
            }
            return fsmObject;
        }

        private bool IsFSMNodeChild(XmlNode node)
        {
            return "node" == node.Name;
        }

        private void PatchFSMNodesTransitions(XmlNode rootFSMNode, FSM fsm)
        {
            for (int i = 0; i < rootFSMNode.ChildNodes.Count; ++i)
            {
                XmlNode child = rootFSMNode.ChildNodes[i];
                if (IsFSMNodeChild(child))
                {
                    for (int j = 0; j < child.ChildNodes.Count; ++j)
                    {
                        if ("transitions" == child.ChildNodes[j].Name)
                        {
                            PatchTransitions(child, child.ChildNodes[j], fsm);
                        }
                    }
                }
            }
        }

        private void PatchTransitions(XmlNode fsmNode, XmlNode transitionsNode, FSM fsm)
        {
            string fsmNodeID = GetNodeID(fsmNode);
            List<ConditionContext> transitions = new List<ConditionContext>(64);
            for (int i = 0; i < transitionsNode.ChildNodes.Count; ++i)
            {
                XmlNode trNode = transitionsNode.ChildNodes[i];
                if("condition" == trNode.Name)
                {
                    // The transition attribute is required; its id is looked up among the states
                    // already added.
                    string transitionState = trNode.Attributes["transition"].Value;
                    FSMNode node = fsm.GetNode(transitionState);
                    // Stays null when the condition has no eval attribute, so the ConditionContext
                    // is built with no delegate.
                    ConditionalFsmDelegate method = null;

                    XmlAttribute condition = trNode.Attributes["eval"];
				    string variable;
                    string methodName;
                    if(condition != null)
                    {
                        bool invocationTarget = ParseInvocationTarget(condition.Value, out variable, out methodName);
                        if(!invocationTarget)
                        {
                            // An eval value not of the form variable.method is rejected.
                            throw new Exception();
                        }
                        method = (ConditionalFsmDelegate)GetMethodDelegate(variable, methodName, typeof(ConditionalFsmDelegate));
                    }
                    ConditionContext condContext = new ConditionContext(method, node);
                    transitions.Add(condContext);
                }
            }
            // States with an empty transitions element, or none, keep whatever transitions they
            // already had.
            if (transitions.Count > 0)
            {
                FSMNode node = fsm.GetNode(fsmNodeID);
                node.SetTransitions(transitions.ToArray());
            }
        }

        private void LoadFSMNode(XmlNode node, FSM fsm)
        {
            Type type = GetNodeType(node);
            string nodeID = GetNodeID(node);

            string activityVariable,enterVariable,leaveVariable;
            string activityMethod, enterMethod, leaveMethod;
            XmlAttribute activity = node.Attributes["activity"];
            XmlAttribute onEnter = node.Attributes["onEnter"];
            XmlAttribute onLeave = node.Attributes["onLeave"];
            // Every state needs id, activity, onEnter and onLeave attributes, each written as
            // variable.method; any missing or malformed one throws.
            if(nodeID == null ||
               activity == null ||
               onEnter == null ||
               onLeave == null)
            {
                throw new Exception();
            }
            else
            {
                bool pactiv = ParseInvocationTarget(activity.Value,out activityVariable,out activityMethod);
                bool penter = ParseInvocationTarget(onEnter.Value,out enterVariable,out enterMethod);
                bool pleave = ParseInvocationTarget(onLeave.Value,out leaveVariable,out leaveMethod);

                if(!pactiv || !penter || !pleave)
                {
                    throw new Exception();
                }
            }
            // Callbacks are resolved while the state is read, so each named variable is looked up
            // at this point in document order.
            ActivityFsmDelegate activityCallback =
                (ActivityFsmDelegate)GetMethodDelegate(activityVariable,activityMethod,typeof(ActivityFsmDelegate));
            EnterStateFsmDelegate entryCallback =
                (EnterStateFsmDelegate)GetMethodDelegate(enterVariable,enterMethod,typeof(EnterStateFsmDelegate));
            LeaveStateFsmDelegate leaveCallback =
                (LeaveStateFsmDelegate)GetMethodDelegate(leaveVariable,leaveMethod,typeof(LeaveStateFsmDelegate));


            FSMNode fsmNode = new FSMNode(nodeID, fsm, activityCallback, entryCallback, leaveCallback);
            fsm.AddNode(fsmNode);
        }

        /// <summary>
        /// Looks up the named scheme variable and asks it for a delegate by method name; the
        /// variable's object must implement IDelegateProvider or this throws.
        /// </summary>
        private Delegate GetMethodDelegate(string variableName, string methodName, Type delegateType)
        {
            object variable = _schemeLoader.GetVariable(variableName);
            IDelegateProvider provider = variable as IDelegateProvider;
            if(provider == null)
            {
                throw new Exception();
            }

            // The returned delegate is cast by the caller to the expected delegate type.
            return provider.GetDelegateByName(methodName);
        }

        private bool ParseInvocationTarget(string attributeValue, out string variable, out string methodName)
        {
            variable = null;
            methodName = null;
            // Example: "player.OnIdle" splits into variable "player" and method "OnIdle"; "OnIdle"
            // or "a.b.c" give one or three parts and fail.
            var splittedTargets = attributeValue.Split(new char[] { '.' });
            if (splittedTargets.Length == 2)
            {
                variable = splittedTargets[0];
                methodName = splittedTargets[1];
            }
            return splittedTargets.Length == 2;
        }

        private void AssignStartNode(XmlNode fsmXml, FSM fsm)
        {
            XmlAttribute snode = fsmXml.Attributes["startNode"];
            if(snode != null)
            {
                string startNodeID = snode.Value;
                FSMNode node = fsm.GetNode(startNodeID);
                // An unknown start id is skipped without error.
                if(node != null)
                {
                    fsm.NavigateTo(node, null);
                }
            }
        }
    }
}
