/*
 * A text UI element keeps its appearance in public fields, which can be set by name through
 * SetProperty and read through GetProperty. It draws through an ITextRender made once in OnCreate.
 * Each Render copies every field onto that render, along with the element's actual position,
 * scale, rotation and opacity, then takes a render instance from it, gives the instance the
 * element's material and adds it to the scene's render manager. OnCreate must run before Render,
 * TextSize or TextOverflow, since all three use the render it makes.
 */
using Fensavex.Framework.UI.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.SceneGraph;

namespace Fensavex.Framework.UI.Elements
{
    public class TextLabel : UIElement
    {
        #region Data Members

        public Color Color;
        public string FontName;
        public float FontSize;
        public Vector2 Alignment;
        public TextRenderType RenderType;
        public TextStyle Style;
        public Color ShadowColor;
        public Vector2 ShadowPosition;
        public Vector2 ScrollAmount;
        public AutoscrollType AutoscrollType;
        public float AutoscrollSpeed;
        public float AutoscrollTimeout;

        /// <summary>
        /// Converts element positions to screen coordinates for the render; created in OnCreate.
        /// </summary>
        protected TextHelper _textHelper;
        /// <summary>
        /// Chosen by the factory from RenderType and Style as they stand when OnCreate runs; later
        /// changes to those two fields do not rebuild it.
        /// </summary>
        protected ITextRender _textRender;

        #endregion
        #region Virtual Functions

        public override bool OnCreate(object initParams)
        {
            _textHelper = new TextHelper();
            _textRender = TextRenderFactory.GetTextRender(RenderType, Style, null);

            return base.OnCreate(initParams);
        }

        public override void Render(SceneRenderState srs)
        {
            // Nothing is drawn or queued unless a material is set, the element is visible and
            // renderable, and Text is not null; an empty string still passes.
            if (Material != null && Visible && Renderable && Text != null) 
            {
                _textRender.Alignment = Alignment;
                // The render's box grows with the element: a 200 by 40 element at actual scale 1.5
                // gives a 300 by 60 box.
                _textRender.BoundingRectangleSize = Size * ActualScale;
                _textRender.Color = Color;
                _textRender.FontName = FontName;
                _textRender.FontSize = FontSize;
                _textRender.Opacity = ActualOpacity;
                // The element's scene position is converted to screen coordinates using the
                // current scene render state.
                _textRender.Position = _textHelper.ToScreenCoords(ActualPosition, srs);
                _textRender.Rotation = ActualRotation;
                _textRender.Scale = ActualScale;
                _textRender.Text = Text;

                _textRender.ShadowColor = ShadowColor;
                _textRender.ShadowPosition = ShadowPosition;
                _textRender.ScrollAmount = ScrollAmount;
                _textRender.AutoscrollSpeed = AutoscrollSpeed;
                _textRender.AutoscrollTimeout = AutoscrollTimeout;
                _textRender.AutoscrollType = AutoscrollType;

                // All settings are copied before this call, which builds the instance; the
                // instance then takes the element's material and is added to the render manager.
                RenderInstance instance = _textRender.DrawString(srs);
                instance.Material = Material;
                SceneRenderer.RenderManager.AddInstance(instance);
            }
        }

        public Vector2 TextSize
        {
            get
            {
                // Computed on each read by measuring the current Text through the render, not
                // cached.
                return _textRender.MeasureString(Text);
            }
        }

        public Vector2 TextOverflow
        {
            get
            {
                // Passed through from the render rather than computed here.
                return _textRender.TextOverflow;
            }
        }

        /// <summary>
        /// Set the property value for the control by the property name.
        /// </summary>
        /// <param name="propName">property name</param>
        /// <param name="propValue">property value</param>
        /// <remarks>
        /// Derived class should override this method to provide with new supported properties
        /// and call base.SetProperty() at the end of overrided version.
        /// </remarks>
        public override void SetProperty(string propName, object propValue)
        {
            // Values are cast directly, so a value of the wrong type throws.
            switch (propName)
            {
                // A field set here takes effect at the next Render, which copies it onto the
                // render. RenderType and Style are the exceptions, because they only matter when
                // OnCreate builds the render.
                case "Color":
                    Color = (Color)propValue;
                    break;
                case "FontName":
                    FontName = (string)propValue;
                    break;
                case "FontSize":
                    FontSize = (float)propValue;
                    break;
                case "Alignment":
                    Alignment = (Vector2)propValue;
                    break;
                case "RenderType":
                    RenderType = (TextRenderType)propValue;
                    break;
                case "Style":
                    Style = (TextStyle)propValue;
                    break;
                case "ShadowColor":
                    ShadowColor = (Color)propValue;
                    break;
                case "ShadowPosition":
                    ShadowPosition = (Vector2)propValue;
                    break;
                case "ScrollAmount":
                    ScrollAmount = (Vector2)propValue;
                    break;
                case "AutoscrollType":
                    AutoscrollType = (AutoscrollType)propValue;
                    break;
                case "AutoscrollSpeed":
                    AutoscrollSpeed = (float)propValue;
                    break;
                case "AutoscrollTimeout":
                    AutoscrollTimeout = (float)propValue;
                    break;
                default:
                    base.SetProperty(propName, propValue);
                    break;
            }
        }

        /// <summary>
        /// Get the property value of the property with the property name
        /// </summary>
        /// <param name="propName">property name</param>
        /// <returns>the property</returns>
        /// <remarks>
        /// Derived class should override this method to provide with added getting
        /// and call base.GetProperty() at the end of overrided version.
        /// </remarks>
        public override object GetProperty(string propName)
        {
            switch (propName)
            {
                // TextSize is computed on demand and has no SetProperty case. ScrollAmount and the
                // autoscroll values are not listed, so those names go to the base class like any
                // other unmatched name.
                case "TextSize":
                    return TextSize;
                case "Color":
                    return Color;
                case "FontName":
                    return FontName;
                case "FontSize":
                    return FontSize;
                case "Alignment":
                    return Alignment;
                case "RenderType":
                    return RenderType;
                case "Style":
                    return Style;
                case "ShadowColor":
                    return ShadowColor;
                case "ShadowPosition":
                    return ShadowPosition;
            }

            return base.GetProperty(propName);
        }

        #endregion
    }
}
