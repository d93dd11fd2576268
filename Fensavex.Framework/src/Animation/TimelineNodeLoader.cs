/*
 * Loads a timeline element from XML and assigns it to the property of the parent object named by
 * the element's tag. With a path attribute, the timeline is cloned from the animation bank if
 * already loaded there. Otherwise it is read from the named file, built by GenericNodeLoader and
 * registered in the bank so that later references clone it. Parsed files are cached in the
 * NodeLoadingContext, so several timelines from one file parse it once per load.
 */
using System.Linq;
using System.Xml;
using Fensavex.Framework.Serialization;
using Fensavex.Framework.Serialization.Xml;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.Animation
{
  public class TimelineNodeLoader : GenericNodeLoader
  {
    #region Constants
    private static readonly string _Path = "path";
    private static readonly string _TimelineName = "timelineName";
    private static readonly string _Timeline = "Timeline";
    private static readonly string _ID = "id";
    #endregion

    #region Public members
    public override object LoadNode(object parentObj, XmlNode node, NodeLoadingContext context)
    {
      object timeline = null;
      // Captured before node may be replaced by the element from the timeline file, so the
      // property name always comes from the referencing tag.
      string parentPropName = node.Name;
      bool needRegister = false;
      string timelineFilePath = null;
      string timelineLocalName = null;

      // see if we need to load timeline from separate file
      IAnimationBank animBank = (IAnimationBank)GameServiceHelper.GetService(typeof(IAnimationBank));

      if ((node.Attributes != null) && (node.Attributes[_Path] != null))
      {
        timelineFilePath = node.Attributes[_Path].Value;
        // A path attribute requires timelineName as well; without it, reading Value throws
        // NullReferenceException.
        timelineLocalName = node.Attributes[_TimelineName].Value;

        if (animBank.IsTimelineLoaded(timelineFilePath, timelineLocalName))
        {
          // tiomelene is already loaded, just clone it
          timeline = animBank.CloneTimeline(timelineFilePath, timelineLocalName);
        }
        else
        {
          // load timeline from file

          // try to fetch from context first
          string path_key = "timeline_path_|" + string.Format("{0}|", timelineFilePath);
          XmlDocument xmlDoc = (XmlDocument)context[path_key];

          if (null == xmlDoc)
          {
            xmlDoc = LoadTimelineDocument(timelineFilePath);
            context[path_key] = xmlDoc;
          }
          
          // now find the timeline node among the children of the file's root element
          node = FindNodeByID(xmlDoc.DocumentElement.ChildNodes, node.Attributes[_TimelineName].Value);
          needRegister = true;
        }
      }
      
      if (null == timeline)
      {
        timeline = base.LoadNode(parentObj, node, context);
      }

      // register timeline with animation bank
      if (needRegister)
      {
        // Cloned timelines skip this step, since the bank already holds the original.
        animBank.RegisterAnimation(timelineFilePath, timelineLocalName, (AnimationTimeline)timeline);
      }

      PropertyHelper.SetProperty(parentPropName, timeline, parentObj);

      return timeline;
    }

    private XmlDocument LoadTimelineDocument(string path)
    {
      IFileService fileService = (IFileService)GameServiceHelper.GetService(typeof(IFileService));
      string animationText = fileService.ReadAsString(path);
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      xmlDoc.LoadXml(animationText);

      return xmlDoc;
    }

    private XmlNode FindNodeByID(XmlNodeList nodes, string id)
    {
      for (int i = 0; i < nodes.Count; i++)
      {
        if ((nodes[i].Attributes != null) && (nodes[i].Attributes[_ID] != null))
        {
          if (nodes[i].Attributes[_ID].Value == id)
          {
            return nodes[i];
          }
        }
      }

      return null;
    }
    #endregion
  }
}
