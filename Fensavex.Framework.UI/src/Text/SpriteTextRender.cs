/*
 * Draws possibly multi-line text through the shared SpriteBatch and produces a render instance on
 * each draw. Property setters only record changes in a dirty mask. DrawString then calls
 * UpdateState, which reloads the font, re-measures the lines and repositions them only for the
 * changes that affect each step. When autoscroll is on and the text overflows its box on the
 * chosen axis, a small state machine alternates between pausing and scrolling back and forth
 * across the overflow. FillRenderInstance copies the lines, colours, scale and scroll offset into
 * one reused render instance.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using GarageGames.Torque.RenderManager;
using GarageGames.Torque.Core;
using GarageGames.Torque.Util;
using GarageGames.Torque.Sim;
using GarageGames.Torque.SceneGraph;
using GarageGames.Torque.T2D;
using GarageGames.Torque.T3D;
using GarageGames.Torque.XNA;
using Fensavex.Framework.Core;
using Fensavex.Framework.UI.SceneManagement;
using GarageGames.Torque.Materials;

namespace Fensavex.Framework.UI.Text
{
	/// <summary>
	/// Renders text using the XNA sprite batch.
	/// </summary>
	public class SpriteTextRender : ITextRender
	{
		/// <summary>
		/// These are flags so that several pending changes combine in one mask; UpdateState tests
		/// them and then clears all of them together.
		/// </summary>
		[System.Flags]
		protected enum StateDirtyMask
		{
			None = 0,
			Text = 1 << 0,
			Position = 1 << 1,
			BoundingRectangleSize = 1 << 2,
			Rotation = 1 << 3,
			Scale = 1 << 4,
			Opacity = 1 << 5,
			Color = 1 << 6,
			FontName = 1 << 7,
			FontSize = 1 << 8,
			Alignment = 1 << 9,
		}

		/// <summary>
		/// None means autoscroll has not started, Timeout is a pause at one end, and Scrolling is
		/// movement between the two ends.
		/// </summary>
		protected enum AutoscrollStage
		{
			None,
			Scrolling,
			Timeout,
		}

		/// <summary>
		/// ScrollAmount is a public field so that its X or Y can be assigned in place; that would
		/// not compile on a property returning a Vector2 copy.
		/// </summary>
		protected class AutoscrollContext
		{
			/// <summary>
			/// This sign is multiplied into each scroll step. Positive moves the offset back toward
			/// 0, and negative moves it toward minus the overflow.
			/// </summary>
			public const float DirectionPositive = 1.0f;
			public const float DirectionNegative = -1.0f;

			AutoscrollStage _stage;
			public Vector2 ScrollAmount;
			float _lastScrollTime;
			float _scrollDirection;

			public AutoscrollContext()
			{
				Reset();
			}

			public void Reset()
			{
				_stage = AutoscrollStage.None;
				ScrollAmount = new Vector2(0);
				_lastScrollTime = 0.0f;
				_scrollDirection = 0.0f;
			}

			public AutoscrollStage ScrollStage
			{
				get { return _stage; }
				set { _stage = value; }
			}

			public float LastScrollTime
			{
				get { return _lastScrollTime; }
				set { _lastScrollTime = value; }
			}

			public float ScrollDirection
			{
				get { return _scrollDirection; }
				set { _scrollDirection = value; }
			}
		};


		protected string _text;
		protected Vector2 _position;
		private float _depth;
		protected Vector2 _boundingRectangleSize;
		protected float _rotation;
		protected Vector2 _scale;
		protected float _opacity;
		protected Color _color;
		protected string _fontName;
		protected float _fontSize;
		protected Vector2 _alignment;	// -1 = left/top, 0 = center, 1 = right/bottom
		protected RenderMaterial _material;
		protected Color _shadowColor;
		protected Vector2 _shadowPosition;

		/// <summary>
		/// This is the measured text size minus the box size on each axis. A positive component
		/// means the text does not fit on that axis.
		/// </summary>
		protected Vector2 _textOverflow;
		/// <summary>
		/// The manual offset is used only when AutoscrollType is None.
		/// </summary>
		protected Vector2 _scrollAmount;

		protected AutoscrollType _autoscrollType;
		protected float _autoscrollSpeed;
		protected float _autoscrollTimeout;
		protected AutoscrollContext _autoscrollContext;

		protected Resource<SpriteFont> _font;
		protected SpriteBatch _spriteBatch;
		protected StateDirtyMask _dirtyMask;
		protected SpriteTextRenderInstance _renderInstance;

		/// <summary>
		/// Holds each line's text and scaled bounds, filled by the sizing pass and positioned by
		/// the alignment pass. The array is handed to the render instance as is.
		/// </summary>
		RenderLineContext[] _lines;


		public SpriteTextRender()
		{
			_renderInstance = null;
			_lines = null;

			// This empty resource makes the Instance null check in UpdateState load a font on the
			// first draw.
			_font = new Resource<SpriteFont>((InternalResource<SpriteFont>)null);
			_spriteBatch = SpriteBatchFactory.GetSpriteBatch();
			_dirtyMask = StateDirtyMask.None;

			_autoscrollContext = new AutoscrollContext();
			_autoscrollTimeout = 0f;
			_autoscrollSpeed = 0f;
			_autoscrollType = AutoscrollType.None;
		}

		public RenderInstance DrawString(SceneRenderState srs)
		{
			UpdateState();

			// Autoscroll advances only while the text overflows on the selected axis.
			if (_autoscrollType != AutoscrollType.None && GetEffectiveTextOverflow() > 0.0f)
				UpdateAutoscroll();

			// adjust for opacity. design note: the color attribute already has an alpha component,
			// and it feels clunky to introduce a separate alpha and opacity control. we'll use
			// alpha for now for simplicity and may redesign the schema for this component later.
			_color.A = (byte)(_opacity * Color.White.R);
			// The shadow takes the same alpha so that it fades with the text. Color.White.R is
			// 255, so an opacity of 0.5 gives an alpha of 127.
			_shadowColor.A = _color.A;

			return FillRenderInstance(srs);
		}

		/// <summary>
		/// Rebuild state
		/// </summary>
		protected void UpdateState()
		{
			// load resource
			if (IsDirty(StateDirtyMask.FontName) || IsDirty(StateDirtyMask.FontSize) || _font.Instance == null)
			{
				// For example, FontName "Body" with FontSize 12 gives the resource name
				// "Body12-Sprite".
				string fontResourceName = string.Format("{0}{1}-Sprite", _fontName, _fontSize);

				var contentHolderService = (IUIContentHolderService)GameServiceHelper.GetService(typeof(IUIContentHolderService));
				// Both the measuring pass and the alignment pass use this font, so it must be
				// loaded before either of them runs.
				_font = (Resource<SpriteFont>)contentHolderService.GetFont(fontResourceName);
			}

			// regenerate sizing pass
			if (IsDirty(StateDirtyMask.FontName) ||
				IsDirty(StateDirtyMask.FontSize) ||
				IsDirty(StateDirtyMask.Text) ||
				IsDirty(StateDirtyMask.BoundingRectangleSize) ||
				IsDirty(StateDirtyMask.Scale)
				)
			{
				// new text - reset autoscroll
				_autoscrollContext.Reset();

				// geometry dirty
				CalculateTextSize();
			}

			// regenerate alignment pass
			if (IsDirty(StateDirtyMask.FontName) ||
				IsDirty(StateDirtyMask.FontSize) ||
				IsDirty(StateDirtyMask.Position) ||
				IsDirty(StateDirtyMask.Text) ||
				IsDirty(StateDirtyMask.Alignment) ||
				IsDirty(StateDirtyMask.BoundingRectangleSize) ||
				IsDirty(StateDirtyMask.Scale)
				)
			{
				// new text - reset autoscroll
				_autoscrollContext.Reset();

				// geometry dirty
				CalculateTextAlignment();
			}

			// clear dirty flags
			_dirtyMask = StateDirtyMask.None;
		}

		protected void CalculateTextSize()
		{
			// Lines are measured with Scale applied, so the bounds, the overflow and the alignment
			// are all in scaled units. An empty string still yields one empty line.
			string[] lines = ReflowText(_text);
			_lines = new RenderLineContext[lines.Length];

			float maxLineWidth = 0.0f;
			float totalLineHeight = 0.0f;

			for (int i = 0; i < _lines.Length; i++)
			{
				_lines[i] = new RenderLineContext();
				_lines[i].Bounds = _font.Instance.MeasureString(lines[i]) * Scale;
				_lines[i].Text = lines[i];
				maxLineWidth = System.Math.Max(maxLineWidth, _lines[i].Bounds.X);
				totalLineHeight += _lines[i].Bounds.Y;
			}



			// calculate overflow
			_textOverflow = new Vector2(	
				maxLineWidth - _boundingRectangleSize.X,
				totalLineHeight - _boundingRectangleSize.Y
			);
		}

		/// <summary>
		/// This needs at least one line, which CalculateTextSize always produces. Each line is drawn
		/// at its aligned centre, with its origin at the centre of the unscaled text, since the
		/// sprite batch scales the origin with the text.
		/// </summary>
		protected void CalculateTextAlignment()
		{
			// This gives the same widest-line width and summed height that CalculateTextSize
			// measured.
			Vector2 blockBoundsTrimmed = GetTextBlockBounds();

			// calculate position by which vertical text block must be moved
			float alignmentX = GetAlignmentXAutoscroll();
			// When the text overflows on an axis, the block is pinned to the left or top so that
			// autoscroll starts from the beginning of the text.
			float alignmentY = GetAlignmentYAutoscroll();

			// This is the top of the text block. Example: centre Y 100, box height 100, block
			// height 40 and top alignment (-1) give 100 - 20 - 30 = 50, the top edge of the box;
			// alignment 0 gives 80, which centres the block.
			float positionY = _position.Y - blockBoundsTrimmed.Y * 0.5f +
				(_boundingRectangleSize.Y - blockBoundsTrimmed.Y) * 0.5f * alignmentY;

			// for each line, calculate origin
			for (int i = 0; i < _lines.Length; i++)
			{
				// Each line is aligned on its own. Example: centre X 100, box width 200, line
				// width 80 and left alignment give a line centre of 100 - 60 = 40, so the line
				// spans 0 to 80, flush with the box's left edge.
				Vector2 halfTextSize = _lines[i].Bounds * 0.5f;

				// calculate origin such that it provides the alignment we want
				float positionX = _position.X +
					(_boundingRectangleSize.X - _lines[i].Bounds.X) * 0.5f * alignmentX;
				float lineCenterY = positionY + halfTextSize.Y;

				_lines[i].Position = new Vector2(positionX, lineCenterY);
				_lines[i].Origin = _font.Instance.MeasureString(_lines[i].Text) * 0.5f;

				// increment vertical position of next line
				positionY += _lines[i].Bounds.Y;
			}
		}

		protected float GetAlignmentXAutoscroll()
		{
			// An overflow of exactly 0 also counts, so text that just fills the box is
			// left-aligned.
			return (_textOverflow.X >= 0.0f) ? -1.0f : _alignment.X;
		}

		protected float GetAlignmentYAutoscroll()
		{
			return (_textOverflow.Y >= 0.0f) ? -1.0f : _alignment.Y;
		}

		protected Vector2 GetTextBlockBounds()
		{
			float blockHeight = 0.0f;
			// The width starts from the first line, so at least one line must exist.
			float blockWidth= _lines[0].Bounds.X;
			
			for (int i = 0; i < _lines.Length; i++)
			{
				blockWidth = System.Math.Max(blockWidth, _lines[i].Bounds.X);
				blockHeight += _lines[i].Bounds.Y;
			}

			return new Vector2(blockWidth, blockHeight);
		}

		/// <summary>
		/// Returns true iff given state is dirty.
		/// </summary>
		protected bool IsDirty(StateDirtyMask mask)
		{
			// The result is true if any bit of the mask is pending, so combined flags can be
			// tested in one call.
			return (mask & _dirtyMask) != 0;
		}

		protected RenderInstance FillRenderInstance(SceneRenderState srs)
		{
			// The instance is created once and reused on every draw; only the fields below are
			// refreshed.
			if (_renderInstance == null)
			{
				_renderInstance = new SpriteTextRenderInstance();
				_renderInstance.Type = RenderInstance.RenderInstanceType.TwoD;
				_renderInstance.PrimitiveCount = 2;
				_renderInstance.VertexCount = 4;
			}

			_renderInstance.Material = _material;
			_renderInstance.Color = _color;
			_renderInstance.Font = _font.Instance;
			_renderInstance.Rotation = 0;
			// Drawn at the Scale the line bounds were measured with.
			_renderInstance.Scale = _scale;
			_renderInstance.SpriteBatch = _spriteBatch;
			_renderInstance.ShadowColor = _shadowColor;
			_renderInstance.ShadowPosition = _shadowPosition;
			_renderInstance.Lines = _lines;

			// Position is the box centre, so the rectangle's top-left is the position minus half
			// the size, truncated to whole pixels.
			_renderInstance.BoundingRectangle.X = (int)(_position.X - 0.5f * _boundingRectangleSize.X);
			_renderInstance.BoundingRectangle.Y = (int)(_position.Y - 0.5f * _boundingRectangleSize.Y);
			_renderInstance.BoundingRectangle.Width = (int)_boundingRectangleSize.X;
			_renderInstance.BoundingRectangle.Height = (int)_boundingRectangleSize.Y;
			// When autoscroll is enabled it replaces the manual ScrollAmount entirely.
			_renderInstance.ScrollAmount = (_autoscrollType == AutoscrollType.None) ? _scrollAmount : _autoscrollContext.ScrollAmount;

			return _renderInstance;
		}

		protected string[] ReflowText(string text)
		{
			// The text is split on line feeds, and carriage returns and tabs are stripped from
			// each end, so "a\r\nb" becomes the two lines "a" and "b".
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				lines[i] = lines[i].Trim('\r', '\t');

			return lines;
		}

		protected void UpdateAutoscroll()
		{
			// Times come from the game time service, so AutoscrollSpeed and AutoscrollTimeout are
			// in that service's units.
			IGameTimeService gameTime = GameServices<IGameTimeService>.GetService();
			float now = gameTime.GetCurrentGameTimeFloat();

			// check for auto-scroll into view, and replace the timeout atop scrolling
			if (_autoscrollContext.ScrollStage == AutoscrollStage.None)
			{
				// On the first call, a pause starts at the current offset before any movement.
				_autoscrollContext.ScrollStage = AutoscrollStage.Timeout;
				_autoscrollContext.LastScrollTime = now;
			}

			float scroll = GetCurrentAutoscrollScrollValue();

			if (_autoscrollContext.ScrollStage == AutoscrollStage.Timeout)
			{
				// check to see if we should begin scrolling
				if (now - _autoscrollContext.LastScrollTime >= _autoscrollTimeout)
				{
					_autoscrollContext.LastScrollTime = now;
					_autoscrollContext.ScrollStage = AutoscrollStage.Scrolling;
					// The direction follows where the pause happened. At 0 the text heads
					// negative, toward its end; at any negative offset it heads back toward 0.
					_autoscrollContext.ScrollDirection = (scroll < 0) ? AutoscrollContext.DirectionPositive : AutoscrollContext.DirectionNegative;
				}
			}
			else if (_autoscrollContext.ScrollStage == AutoscrollStage.Scrolling)
			{
				// update scroll location
				float dt = now - _autoscrollContext.LastScrollTime;
				// Example: speed 50, 0.5 time units since the last update and direction -1 move
				// the offset by -25. With an overflow of 100, the end is reached after four such
				// steps.
				float ds = _autoscrollSpeed * dt * _autoscrollContext.ScrollDirection;
				scroll += ds;

				// keep the lowest and highest values within bounds
				SetCurrentAutoscrollScrollValue(scroll);

				// note the time
				_autoscrollContext.LastScrollTime = now;

				// check to see if scrolling has completed in either direction
				// using the max bound first
				if (scroll >= 0)
				{
					// clamp scrolling
					SetCurrentAutoscrollScrollValue(0.0f);
					// reset timeout, beginning wait sequence
					_autoscrollContext.ScrollStage = AutoscrollStage.Timeout;
				}
				else
				{
					// check for min bound overflow
					float textOverflow = (_autoscrollType == AutoscrollType.Horizontal) ? _textOverflow.X : _textOverflow.Y;
					// Once the offset passes minus the overflow, it is clamped there and a new
					// pause starts; the next scroll then runs in the positive direction.
					if (System.Math.Abs(scroll) >= System.Math.Abs(textOverflow))
					{
						// clamp scrolling
						SetCurrentAutoscrollScrollValue(-1 * textOverflow);
						// reset timeout, beginning wait sequence
						_autoscrollContext.ScrollStage = AutoscrollStage.Timeout;
					}
				}
			}
		}

		protected float GetCurrentAutoscrollScrollValue()
		{
			// Any type other than Horizontal reads Y.
			return (_autoscrollType == AutoscrollType.Horizontal) ? _autoscrollContext.ScrollAmount.X : _autoscrollContext.ScrollAmount.Y;
		}

		protected void SetCurrentAutoscrollScrollValue(float value)
		{
			// With AutoscrollType None, nothing is written.
			if (_autoscrollType == AutoscrollType.Horizontal)
				_autoscrollContext.ScrollAmount.X = value;
			else if (_autoscrollType == AutoscrollType.Vertical)
				_autoscrollContext.ScrollAmount.Y = value;
		}

		protected float GetEffectiveTextOverflow()
		{
			// This stays 0 for AutoscrollType None, so DrawString skips autoscroll.
			float textOverflow = 0;

			if (_autoscrollType == AutoscrollType.Horizontal)
				textOverflow = _textOverflow.X;
			else if (_autoscrollType == AutoscrollType.Vertical)
				textOverflow = _textOverflow.Y;

			return textOverflow;
		}

		public Vector2 MeasureString(string text)
		{
			// Returns the unscaled size in the font UpdateState last loaded; unlike the line
			// bounds, Scale is not applied.
			return _font.Instance.MeasureString(text);
		}

		public string Text
		{
			get { return _text; }
			set
			{
				// A flag is set only on a real change, so reassigning the same value causes no
				// re-measure.
				if (_text != value)
				{
					_text = value;
					_dirtyMask |= StateDirtyMask.Text;
				}
			}
		}

		public Vector2 Position
		{
			get { return _position; }
			set
			{
				if (_position != value)
				{
					_position = value;
					_dirtyMask |= StateDirtyMask.Position;
				}
			}
		}

		public Vector2 BoundingRectangleSize
		{
			get { return _boundingRectangleSize; }
			set
			{
				if (_boundingRectangleSize != value)
				{
					_boundingRectangleSize = value;
					_dirtyMask |= StateDirtyMask.BoundingRectangleSize;
				}
			}
		}

		public float Rotation
		{
			get { return _rotation; }
			set
			{
				if (_rotation != value)
				{
					_rotation = value;
					_dirtyMask |= StateDirtyMask.Rotation;
				}
			}
		}

		public Vector2 Scale
		{
			get { return _scale; }
			set
			{
				if (_scale != value)
				{
					_scale = value;
					_dirtyMask |= StateDirtyMask.Scale;
				}
			}
		}

		public float Opacity
		{
			get { return _opacity; }
			set
			{
				if (_opacity != value)
				{
					_opacity = value;
					// The value is clamped to 0..1 because DrawString multiplies it by 255 into a
					// byte alpha.
					if (_opacity > 1.0f)
						_opacity = 1.0f;
					else if (_opacity < 0.0f)
						_opacity = 0.0f;
					// UpdateState has no pass for the Opacity, Color or Rotation flags; they are
					// cleared along with the rest.
					_dirtyMask |= StateDirtyMask.Opacity;
				}
			}
		}

		public Color Color
		{
			get { return _color; }
			set
			{
				if (_color != value)
				{
					_color = value;
					_dirtyMask |= StateDirtyMask.Color;
				}
			}
		}

		public string FontName
		{
			get { return _fontName; }
			set
			{
				if (_fontName != value)
				{
					_fontName = value;
					_dirtyMask |= StateDirtyMask.FontName;
				}
			}
		}

		public float FontSize
		{
			get { return _fontSize; }
			set
			{
				if (_fontSize != value)
				{
					_fontSize = value;
					_dirtyMask |= StateDirtyMask.FontSize;
				}
			}
		}

		/// <summary>
		/// Component representing horizontal and vertical alignment of the drawn string. Horizontal
		/// alignment is represented by X. -1 indicates alignment to the left, 0 to center, and 1 to
		/// right. The same convention is used for Y.
		/// </summary>
		public Vector2 Alignment
		{
			get { return _alignment; }
			set
			{
				if (_alignment != value)
				{
					_alignment = value;
					_dirtyMask |= StateDirtyMask.Alignment;
				}
			}
		}

		public RenderMaterial Material
		{
			get { return _material; }
			// Material and the shadow settings set no dirty flag; FillRenderInstance reads them on
			// every draw.
			set { _material = value; }
		}

		public float Depth
		{
			get { return _depth; }
			set { _depth = value; }
		}


		public Color ShadowColor
		{
			get { return _shadowColor; }
			set { _shadowColor = value; }
		}

		public Vector2 ShadowPosition
		{
			get { return _shadowPosition; }
			set { _shadowPosition = value; }
		}


		public Vector2 TextOverflow
		{
			// This is updated only when the sizing pass runs inside DrawString, so after a Text
			// change it holds the old value until the next draw.
			get { return _textOverflow; }
		}

		public Vector2 ScrollAmount
		{
			get { return _scrollAmount; }
			set { _scrollAmount = value; }
		}

		public AutoscrollType AutoscrollType
		{
			get { return _autoscrollType; }
			set { _autoscrollType = value; }
		}

		public float AutoscrollSpeed
		{
			get { return _autoscrollSpeed; }
			// This is the distance moved per game time unit while in the Scrolling stage.
			set { _autoscrollSpeed = value; }
		}

		public float AutoscrollTimeout
		{
			get { return _autoscrollTimeout; }
			// This is the length of each pause at either end, including the first pause before
			// scrolling starts.
			set { _autoscrollTimeout = value; }
		}
	}
}
