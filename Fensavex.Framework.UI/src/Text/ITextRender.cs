using System;
using Microsoft.Xna.Framework;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.Platform.Xna;
using GarageGames.Torque.RenderManager;
using Microsoft.Xna.Framework.Graphics;

namespace Fensavex.Framework.UI.Text
{
    /// <summary>
    /// How text is laid out: one line, several lines, or rich text.
    /// </summary>
    public enum TextStyle
    {
        None,
        SingleLine,
        Multiline,
        RichText
    }

    /// <summary>
    /// Common interface for elements that draw text
    /// </summary>
    public interface ITextRender
    {
        //Renders the text to the screen
        RenderInstance DrawString(SceneRenderState srs);

        //The actual text to display
        string Text { get; set; }
        //Position of the text
        Vector2 Position { get; set; }
        //Defines bounding rectangle where text appears
        Vector2 BoundingRectangleSize { get; set; }
        //Angle of rotation of the text
        float Rotation { get; set; }
        //Scale of the text
        Vector2 Scale { get; set; }
        //How much opacity to apply to the rendering.
        float Opacity { get; set; }
        //Color to render the text in.
        Color Color { get; set; }
        //String name of the font type.
        string FontName { get; set; }
        //Font size
        float FontSize { get; set; }
        //Specifies how to align the bounding rectangle.
        Vector2 Alignment { get; set; }
        //Specifies the depth of the object's rendering.
        float Depth { get; set; }
        //The color of the shadow.
        Color ShadowColor { get; set; }
        //How to offset the shadow.
        Vector2 ShadowPosition { get; set; }
        //Get the measurement of the string
        Vector2 MeasureString(string text);
        //When the text is overflowing, we can use this.
        Vector2 TextOverflow { get; }
        //Automatic scroll value.
        Vector2 ScrollAmount { get; set; }
        //Specifies what type of automatic scrolling to do.
        AutoscrollType AutoscrollType { get; set; }
        //The speed of automatic scrolling
        float AutoscrollSpeed { get; set; }
        //The timeout between auto scrolling
        float AutoscrollTimeout { get; set; }
    }
}
