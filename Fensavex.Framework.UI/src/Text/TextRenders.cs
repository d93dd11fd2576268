/*
 * Draws text as a list of prepared lines through an XNA SpriteBatch, clipped to a screen
 * rectangle. RenderLineContext carries one line's text, position, origin, depth and bounds.
 * SpriteTextRenderInstance holds an array of these plus shared color, shadow, rotation, scale and
 * scroll settings. Its Render clamps BoundingRectangle to the viewport, sets it as the scissor
 * rectangle and draws each line, with an optional shadow underneath, then restores the device
 * states it changed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.XNA;
using GarageGames.Torque.GameUtil;
using Fensavex.Framework.Core;

namespace Fensavex.Framework.UI.Text
{
    public class RenderLineContext
    {
        private string _text;
        private Vector2 _position;
        private Vector2 _textOrigin;
        private float _depth;
        private Vector2 _bounds;

        /// <summary>
        /// Starts with zero values and null text; Text must be set before the line is drawn, since
        /// SpriteBatch.DrawString rejects a null string.
        /// </summary>
        public RenderLineContext()
        {
            _text = null;
            _position = new Vector2(0.0f, 0.0f);
            _textOrigin = new Vector2(0.0f, 0.0f);
            _depth = 0.0f;
            _bounds = new Vector2(0, 0);
        }

        public RenderLineContext(string text, Vector2 position, Vector2 origin, float depth, Vector2 bounds)
        {
            _text = text;
            _position = position;
            _textOrigin = origin;
            _depth = depth;
            _bounds = bounds;
        }

        public string Text { get { return _text; } set { _text = value; } }
        public Vector2 Position { get { return _position; } set { _position = value; } }
        public Vector2 Origin { get { return _textOrigin; } set { _textOrigin = value; } }
        public float Depth { get { return _depth; } set { _depth = value; } }
        public Vector2 Bounds { get { return _bounds; } set { _bounds = value; } }
    }

    public class SpriteTextRenderInstance : RenderInstance, ISelfRendered
    {
        #region Data Members
        /// <summary>
        /// The scissor rectangle only clips when the rasterizer state enables scissor testing, so
        /// every instance shares this one state and passes it to Begin.
        /// </summary>
        private static readonly RasterizerState _scissorTestState = new RasterizerState { ScissorTestEnable = true };
        private float _rotation;
        private Vector2 _scale;
        private Color _color;
        private SpriteFont _font;
        private SpriteBatch _spriteBatch;
        private Color _shadowColor;
        private Vector2 _shadowPosition;
        /// <summary>
        /// Each entry is drawn with the same color, rotation and scale; only text, position, origin
        /// and depth vary by line.
        /// </summary>
        private RenderLineContext[] _lines;

        /// <summary>
        /// A public field, so NormalizeBoundingRect can change its parts in place; the clamped
        /// values remain for later frames.
        /// </summary>
        public Rectangle BoundingRectangle;
        private Vector2 _scrollAmount;

        #endregion
        #region ISelfRendered

        public void Render()
        {
            // Skips drawing when no font or no lines are set; SpriteBatch must already be
            // assigned, since its device is read without a check.
            if (Font != null && _lines != null)
            {
                NormalizeBoundingRect(_spriteBatch.GraphicsDevice.Viewport.Width, _spriteBatch.GraphicsDevice.Viewport.Height);
                // The device's states and scissor rectangle are saved here and restored after
                // End, so later drawing is not clipped by this text.
                GraphicsDevice device = _spriteBatch.GraphicsDevice;
                RasterizerState oldRasterizerState = device.RasterizerState;
                BlendState oldBlendState = device.BlendState;
                DepthStencilState oldDepthStencilState = device.DepthStencilState;
                SamplerState oldSamplerState = device.SamplerStates[0];
                Rectangle oldScissorRect = device.ScissorRectangle;

                device.ScissorRectangle = BoundingRectangle;
                // Immediate sorting draws each sprite in call order, so each line's shadow is
                // drawn first and lands under the text, whatever the depth values are.
                _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, _scissorTestState);

                for (int i = 0; i < _lines.Length; ++i)
                {
                    // A shadow is drawn only if its color differs from the text color and its
                    // offset is not zero on both axes. With a shadow offset of (2, 2), a line at
                    // (100, 50) and a scroll of (0, -10), the shadow lands at (102, 42) and the
                    // text at (100, 40).
                    if (_shadowColor != _color)
                    {
                        if (_shadowPosition.X != 0.0f || _shadowPosition.Y != 0.0f)
                        {
                            _spriteBatch.DrawString(_font, _lines[i].Text,
                                                    _lines[i].Position + _shadowPosition + _scrollAmount,
                                                    _shadowColor,
                                                    _rotation,
                                                    _lines[i].Origin,
                                                    _scale,
                                                    SpriteEffects.None,
                                                    _lines[i].Depth + 0.05f);
                        }
                    }
                    _spriteBatch.DrawString(_font, _lines[i].Text,
                        _lines[i].Position + _scrollAmount,
                        _color,
                        _rotation,
                        _lines[i].Origin,
                        _scale,
                        SpriteEffects.None,
                        _lines[i].Depth);
                }
                _spriteBatch.End();
                device.RasterizerState = oldRasterizerState;
                device.BlendState = oldBlendState;
                device.DepthStencilState = oldDepthStencilState;
                device.SamplerStates[0] = oldSamplerState;
                device.ScissorRectangle = oldScissorRect;
            }
        }

        public void Dispose()
        {
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Clamps left and top to zero, then trims width and height so the right and bottom edges
        /// stop at the screen edge. Moving the left edge to zero does not shrink the width, so the
        /// right edge moves with it. For example, X 750 and width 100 on an 800-wide screen give a
        /// right edge of 850, so the width becomes 50.
        /// </summary>
        protected void NormalizeBoundingRect(int screenWidth, int screenHeight)
        {
            if (BoundingRectangle.X < 0)
            {
                BoundingRectangle.X = 0;
            }

            if (BoundingRectangle.Y < 0)
            {
                BoundingRectangle.Y = 0;
            }
            
            int boundingXMax = BoundingRectangle.X + BoundingRectangle.Width;
            if (boundingXMax > screenWidth)
            {
                BoundingRectangle.Width = BoundingRectangle.Width - (boundingXMax - screenWidth);
            }

            int boundingYMax = BoundingRectangle.Y + BoundingRectangle.Height;
            if (boundingYMax > screenHeight)
            {
                BoundingRectangle.Height = BoundingRectangle.Height - (boundingYMax - screenHeight);
            }
        }

        #endregion
        #region Attributes

        /// <summary>
        /// Clockwise rotation in radians
        /// </summary>
        public float Rotation { get { return _rotation; } set { _rotation = value; } }

        /// <summary>
        /// Scale relative to not scaling
        /// </summary>
        public Vector2 Scale { get { return _scale; } set { _scale = value; } }
        public Color Color { get { return _color; } set { _color = value; } }
        public SpriteFont Font { get { return _font; } set { _font = value; } }
        public SpriteBatch SpriteBatch { get { return _spriteBatch; } set { _spriteBatch = value; } }
        public Color ShadowColor { get { return _shadowColor; } set { _shadowColor = value; } }
        public Vector2 ShadowPosition { get { return _shadowPosition; } set { _shadowPosition = value; } }
        public RenderLineContext[] Lines { get { return _lines; } set { _lines = value; } }
        public Vector2 ScrollAmount { get { return _scrollAmount; } set { _scrollAmount = value; } }

        #endregion
    }
}
