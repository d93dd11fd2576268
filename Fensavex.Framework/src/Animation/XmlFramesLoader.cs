/*
 * Reads an animation timeline's key frames from XML. LoadNode walks the frames node's children and
 * builds a KeyFrame from each one through LoadKeyFrame. LoadKeyFrame reads the frame's fields from
 * child elements found by tag name and passes the children of an optional Params element to
 * LoadFrameParams. Each parameter value is parsed by the node parser registered for the type named
 * in its value element's type attribute. The finished frames replace the timeline's frame array in
 * a single assignment, in document order.
 */
using System;
using System.Collections;
using System.Xml;
using Fensavex.Framework.Core;
using Fensavex.Framework.Serialization.Xml;

namespace Fensavex.Framework.Animation
{
    public class XmlFramesLoader : INodeLoader
    {
        #region ISpecialNodeLoader Members

        #region PRIVATE_XML_KEYS
        
        /// <summary>
        /// Tag names searched among a key frame's children; ParameterName, ParameterValue and
        /// InterpolationType are searched within each parameter entry, and type is an attribute of
        /// the ParameterValue element.
        /// </summary>
        private static readonly string FrameName = "Name";
        private static readonly string FrameNumber = "FrameNumber";
        private static readonly string FrameType = "FrameType";
        private static readonly string GotoFrame = "GotoFrame";
        private static readonly string Params = "Params";

        private static readonly string ParameterName = "ParameterName";
        private static readonly string ParameterValue = "ParameterValue";
        private static readonly string InterpolationType = "InterpolationType";

        private static readonly string TypeAttribute = "type";

        #endregion
        
        /// <summary>Загрузчик узла с указанием на кадры анимации.</summary>
        /// <param name="parent">Родительский объект, в который загружается этот узел.</param>
        /// <param name="node">Узел, с которым происходит работа внутри загрузчика.</param>
        /// <returns>Родительский объект, в который загружается этот узел.</returns>
        public object LoadNode(object parent, XmlNode node, NodeLoadingContext context)
        {
            // A node with no children skips the parent type check, leaves the parent's frames
            // untouched and returns the parent unchanged.
            if (node.ChildNodes != null && node.ChildNodes.Count > 0)
            {
                AnimationTimeline timeline = parent as AnimationTimeline;
                if(timeline == null)
                {
                    throw new InvalidParentException();
                }
                
                // Every child that is not a comment is loaded as a frame, so frame order matches
                // document order.
                ArrayList frames = new ArrayList();
                for (int i = 0; i < node.ChildNodes.Count; i++)
                {
                    // Get child node.
                    XmlNode frameNode = node.ChildNodes[i];

                    // Skip comments.
                    if (XmlNodeType.Comment != frameNode.NodeType)
                    {
                        KeyFrame keyFrame = LoadKeyFrame(frameNode, context);
                        frames.Add(keyFrame);
                    }
                }

                // Convert list to array.
                KeyFrame[] animationFrames = ((KeyFrame[])frames.ToArray(typeof(KeyFrame)));

                // Assign animation frames.
                timeline.Frames = animationFrames;
            }

            return parent;
        }

        private KeyFrame LoadKeyFrame(XmlNode keyFrameNode, NodeLoadingContext context)
        {
            KeyFrame keyFrame = new KeyFrame();

            XmlNode nameAttr = XmlHelper.FindChildByTagName(FrameName, keyFrameNode);
            XmlNode frameNumbAttr = XmlHelper.FindChildByTagName(FrameNumber, keyFrameNode);
            XmlNode frameTypeAttr = XmlHelper.FindChildByTagName(FrameType, keyFrameNode);
            XmlNode gotoFrameAttr = XmlHelper.FindChildByTagName(GotoFrame, keyFrameNode);
            
            // Name is optional and stays null when absent.
            keyFrame.Name = nameAttr != null ? nameAttr.InnerText : null;
            // FrameNumber and FrameType must be present, because their InnerText is read without a
            // null check; for example, <FrameNumber>12</FrameNumber> gives frame number 12.
            keyFrame.FrameNumber = Convert.ToInt32(frameNumbAttr.InnerText);
            
            keyFrame.FrameType = (AnimationFrameType)EnumReadHelper.GetEnumMemberValue(frameTypeAttr.InnerText);
            
            // A missing GotoFrame element defaults to 0.
            keyFrame.GotoFrame = gotoFrameAttr != null ? Convert.ToInt32(gotoFrameAttr.InnerText) : 0;

            XmlNode frameParams = XmlHelper.FindChildByTagName(Params, keyFrameNode);
            // Without a Params element, keyFrame.Params is not assigned here.
            if (frameParams != null)
            {
                keyFrame.Params = LoadFrameParams(frameParams.ChildNodes, context);
            }

            return keyFrame;
        }

        /// <summary>
        /// Builds one AnimationParam for each non-comment child of the Params element, keeping
        /// their order; a Params element that holds only comments gives an empty array.
        /// </summary>
        private AnimationParam[] LoadFrameParams(XmlNodeList frameParams, NodeLoadingContext context)
        {
            System.Collections.Generic.List<AnimationParam> animationParams = new System.Collections.Generic.List<AnimationParam>();

            for (int i = 0; i < frameParams.Count; ++i)
            {
                XmlNode paramNode = frameParams[i];

                // Skip comments.
                if (paramNode.NodeType != XmlNodeType.Comment)
                {
                    AnimationParam paramInfo = new AnimationParam();

                    XmlNode frameInterpAttr = XmlHelper.FindChildByTagName(InterpolationType, paramNode);
                    XmlNode paramNameAttr = XmlHelper.FindChildByTagName(ParameterName, paramNode);
                    XmlNode paramValueAttr = XmlHelper.FindChildByTagName(ParameterValue, paramNode);

                    // InterpolationType and ParameterName are required child elements of each
                    // parameter entry.
                    paramInfo.InterpolationType = (AnimInterpolationType)EnumReadHelper.GetEnumMemberValue(frameInterpAttr.InnerText);
                    paramInfo.ParameterName = paramNameAttr.InnerText;

                    // The type attribute names the value's type; that type's parser then reads the
                    // whole ParameterValue element, so the value markup must be in the form that
                    // parser expects.
                    Type targetType = TypeHelper.GetPrivateType(paramValueAttr.Attributes[TypeAttribute].Value, true);
                    INodeParser nodeParser = XmlTypeNodeLoaderContainer.GetTypeMapping(targetType) as INodeParser;
                    paramInfo.ParameterValue = nodeParser.ParseNode(paramValueAttr, context);

                    animationParams.Add(paramInfo);
                }
            }

            return animationParams.ToArray();
        }
        #endregion
    }
}
