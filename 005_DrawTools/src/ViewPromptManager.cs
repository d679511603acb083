/*
 * Builds and manages the temporary images and text that form an on-screen console prompt. Start
 * captures the app, console scale, next console layer number and grid alignment; AddEntity then
 * builds prompt text, button images and a background at offsets from a base position, each tagged
 * with the prompt type as its link ID. AddToConsoleLayer makes sure the console layer exists,
 * shifts the objects clear of the edge finder and hands them to the layer manager, restarting the
 * timer IsExpired checks. Clear and Dispose release the objects.
 */
using System;
using System.Collections;
using Base;
using Base.Controls;
using Base.Images;
using Base.Drawing;
using CommonSettings;
using File_MCD;
using ResourcesBase;
using ControlBase.CaldeLin;
using JaltaRa;
using DrawTools.App;

namespace DrawTools
{
	public class ViewPromptManager : IDisposable
	{
		/// <summary>
		/// Every image and text entity made for the prompt, in creation order; PositionEntities
		/// keys off the first one and AddToConsoleLayer takes its link ID when no ID is given.
		/// </summary>
		protected ArrayList temporaryPromptObjects = new ArrayList();

		/// <summary>
		/// Console scale copied in Start; it multiplies every position and, on request, bitmap
		/// sizes.
		/// </summary>
		protected PointD scale = new PointD(1.0, 1.0);

		/// <summary>
		/// Slot 0 is the base position and every other slot is an offset added to it; AddEntity
		/// builds the layout when slot 0 is missing.
		/// </summary>
		protected PointI[] positions = new PointI[9];

		protected PointI[] positionsAdjusted;

		protected int _promptStep = 1;

		protected DGSToolPrompt CurrentToolPrompt;

		protected bool PromptOrView = true;

		public char SplitCharacter = ' ';

		/// <summary>
		/// Count returned by the layer manager on the last AddToConsoleLayer, compared by
		/// HasConsoleBeenChanged.
		/// </summary>
		protected int lastConsoleLayerCount;

		/// <summary>
		/// Reset by AddToConsoleLayer; IsExpired measures Timeout from here.
		/// </summary>
		protected DateTime startTime = DateTime.Now;

		protected bool disposed;

		protected AppManager App;

		/// <summary>
		/// Stays -1 until Start picks the next console layer number.
		/// </summary>
		public int CurrentConsoleLayerNo = -1;

		protected bool FullScreen;

		public int Timeout;

		/// <summary>
		/// Zero or less turns line splitting off in AddTextItem.
		/// </summary>
		public int LineLengthMaxChars;

		public DGSToolPrompt CurrentPrompt;

		public DGSAlignment CurrentAlignment;

		private float fontHeight;

		/// <summary>
		/// Length of the last AddEntity text, 0 when empty; AddBackground picks the short or long
		/// message background from it.
		/// </summary>
		private int stringLength;

		public int PromptCount => this.temporaryPromptObjects.Count;

		public int PromptStep
		{
			get
			{
				return this._promptStep;
			}
			set
			{
				this._promptStep = value;
			}
		}

		public bool IsPromptActive => this.CurrentPrompt != DGSToolPrompt.NoPrompt;

		/// <summary>True for a console prompt, false for a full view such as a settings form.</summary>
		public bool IsConsolePrompt => this.PromptOrView;

		public ViewPromptManager(DGSToolPrompt tool)
		{
			this.Initial(tool);
		}

		public ViewPromptManager(DGSToolPrompt tool, int a, int b, char c)
		{
			this.Timeout = a;
			this.LineLengthMaxChars = b;
			this.SplitCharacter = c;
			this.Initial(tool);
		}

		/// <summary>
		/// On Android heights are scaled to 80 percent, so 16 becomes 12.8.
		/// </summary>
		private float ConvertFontHeight(float hgt)
		{
			if (Platform.IsAndroid)
			{
				return hgt * 0.8f;
			}
			return hgt;
		}

		protected void Initial(DGSToolPrompt tool)
		{
			this.CurrentToolPrompt = tool;
			if (tool == DGSToolPrompt.MessageOnly)
			{
				this.fontHeight = this.ConvertFontHeight(8f);
				this.LineLengthMaxChars = this.LineLengthMaxChars * 15 / 10;
			}
			else
			{
				this.fontHeight = this.ConvertFontHeight(16f);
			}
			if (tool == DGSToolPrompt.MessageOnly)
			{
				this.Timeout = 50;
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Close runs only on the first call with disposing true; a call with disposing false just
		/// sets the flag.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!this.disposed && disposing)
			{
				this.Close();
			}
			this.disposed = true;
		}

		public bool IsExpired()
		{
			DateTime now = DateTime.Now;
			// Timeout is divided by 1000 in integer maths, so only whole seconds count; 1500
			// expires one second after startTime.
			if (now.Ticks > this.startTime.AddSeconds((double)(this.Timeout / 1000)).Ticks)
			{
				return true;
			}
			return false;
		}

		public void Close()
		{
			// Any exception while clearing is swallowed, so closing never throws.
			try
			{
				this.Clear();
			}
			catch
			{
			}
		}

		public virtual void Clear()
		{
			if (this.temporaryPromptObjects != null)
			{
				foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
				{
					// Only objects whose Final returns true are disposed, but the list is emptied
					// either way.
					if (temporaryPromptObject.Final())
					{
						temporaryPromptObject.Dispose();
					}
				}
				this.temporaryPromptObjects.Clear();
			}
		}

		/// <summary>
		/// Returns the first image whose file name contains ix, or null; text items are never
		/// returned.
		/// </summary>
		public Entity GetSelectedEntity(string ix)
		{
			if (this.temporaryPromptObjects != null && this.temporaryPromptObjects.Count > 0)
			{
				foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
				{
					if (temporaryPromptObject is DrawImage)
					{
						DrawImage drawImage = (DrawImage)temporaryPromptObject;
						if (!string.IsNullOrEmpty(drawImage.FileName) && drawImage.FileName.Contains(ix))
						{
							return temporaryPromptObject;
						}
					}
				}
			}
			return null;
		}

		public virtual string GetExtraData(string func)
		{
			return null;
		}

		public virtual void SetExtraData(string func)
		{
		}

		/// <summary>
		/// Replaces the whole array and gives every slot a fresh PointI, so later Offset calls have
		/// a target.
		/// </summary>
		protected void CreatePositionsArray(int posCount)
		{
			this.positions = new PointI[posCount];
			for (int i = 0; i < posCount; i++)
			{
				this.positions[i] = new PointI();
			}
		}

		public void SetPositionsAdjustedArray(PointI[] positionsNew)
		{
			this.positionsAdjusted = positionsNew;
		}

		public virtual void SetReadouts(string readoutPositions)
		{
			this.SetReadouts(readoutPositions, false);
		}

		public virtual void SetBackgrounds(string backForm, string backHeading)
		{
		}

		public virtual void SetReadouts(string readoutPositions, bool AddDone)
		{
		}

		public virtual void SetReadouts(string readoutPositions, bool AddDone, string prefix)
		{
		}

		public virtual void Start(DrawAreaControl drawArea)
		{
			this.App = drawArea.GetApp();
			this.scale.Copy(drawArea.DcmMng.ConsoleScale);
			this.CurrentConsoleLayerNo = drawArea.LayerMng.GetNextConsoleLayerNo();
			this.CurrentAlignment = drawArea.DgsMng.GetDGSGrid(drawArea.DcmMng.ConsoleSize);
			this.CurrentAlignment.CurrentAlignment = DgsGridAlignment.NoAlignment;
		}

		public virtual void LoadView(DrawAreaControl drawArea, bool startNow)
		{
		}

		public virtual void AddEntity(DrawAreaControl drawArea, string text, int promptType)
		{
			// Reset before the checks so an empty text leads AddBackground to the short message
			// background.
			this.stringLength = 0;
			if (!string.IsNullOrEmpty(text))
			{
				this.stringLength = text.Length;
				bool isShortText = this.stringLength < 23;
				// The layout is built once, on the first call. Slots 7 and 8 are the two text
				// lines, pushed further right when the text is 23 characters or longer.
				if (this.positions == null || this.positions[0] == null)
				{
					this.CreatePositionsArray(9);
					this.positions[0].Offset(this.App.MessageStartX, this.App.MessageStartY);
					this.positions[7].Offset(isShortText ? 80 : 120, 80);
					this.positions[8].Offset(isShortText ? 80 : 120, 130);
				}
				this.AddTextItem(drawArea, text, promptType);
			}
			// With no text the layout is still built here with the short-text offsets, because
			// image slots are placed relative to slot 0.
			if (this.positions == null || this.positions[0] == null)
			{
				this.CreatePositionsArray(9);
				this.positions[0].Offset(this.App.MessageStartX, this.App.MessageStartY);
				this.positions[7].Offset(80, 80);
				this.positions[8].Offset(80, 130);
			}
			// The prompt type picks the buttons in slots 2 to 6; type 20 adds none, any unlisted
			// type gets one button in slot 3, and AddBackground runs in every case.
			if (promptType == 12)
			{
				this.AddImageItem(drawArea, "Menu.900.901", 2, promptType);
			}
			else if (promptType == 13)
			{
				this.AddImageItem(drawArea, "Menu.900.901", 2, promptType);
				this.AddImageItem(drawArea, "Menu.900.902", 3, promptType);
			}
			else if (promptType == 4 || promptType == 6)
			{
				this.AddImageItem(drawArea, "Menu.900.901", 2, promptType);
			}
			else if (promptType == 1)
			{
				this.AddImageItem(drawArea, "Menu.900.903", 4, promptType);
				this.AddImageItem(drawArea, "Menu.900.904", 5, promptType);
			}
			else if (promptType == 8)
			{
				this.AddImageItem(drawArea, "Menu.900.903", 4, promptType);
				this.AddImageItem(drawArea, "Menu.900.904", 5, promptType);
				this.AddImageItem(drawArea, "Menu.900.905", 6, promptType);
			}
			else if (promptType != 20)
			{
				this.AddImageItem(drawArea, "Menu.900.902", 3, promptType);
			}
			this.AddBackground(drawArea, promptType);
		}

		public virtual void AddBackground(DrawAreaControl drawArea, int promptType)
		{
			// The background depends on the tool prompt and, for some tools, the prompt type;
			// ArcDraw, LineArcTrace and DrawPolygon add nothing for unlisted types. Backgrounds
			// are locked and sit at slot 0.
			if (this.CurrentToolPrompt == DGSToolPrompt.CircleTrace)
			{
				this.AddImageItem(drawArea, "Menu.900.940", 0, promptType, locked: true);
			}
			else if (this.CurrentToolPrompt == DGSToolPrompt.ArcDraw)
			{
				switch (promptType)
				{
				case 4:
					this.AddImageItem(drawArea, "Menu.900.942", 0, promptType, locked: true);
					break;
				case 5:
					this.AddImageItem(drawArea, "Menu.900.943", 0, promptType, locked: true);
					break;
				}
			}
			else if (this.CurrentToolPrompt == DGSToolPrompt.LineArcTrace)
			{
				switch (promptType)
				{
				case 1:
					this.AddImageItem(drawArea, "Menu.900.941", 0, promptType, locked: true);
					break;
				case 3:
					this.AddImageItem(drawArea, "Menu.900.946", 0, promptType, locked: true);
					break;
				case 6:
					this.AddImageItem(drawArea, "Menu.900.944", 0, promptType, locked: true);
					break;
				case 7:
					this.AddImageItem(drawArea, "Menu.900.945", 0, promptType, locked: true);
					break;
				case 8:
					this.AddImageItem(drawArea, "Menu.900.947", 0, promptType, locked: true);
					break;
				case 2:
					this.AddImageItem(drawArea, "Menu.900.949", 0, promptType, locked: true);
					break;
				}
			}
			else if (this.CurrentToolPrompt == DGSToolPrompt.DrawPolygon)
			{
				if (promptType == 3)
				{
					this.AddImageItem(drawArea, "Menu.900.948", 0, promptType, locked: true);
				}
			}
			else if (this.CurrentToolPrompt == DGSToolPrompt.MessageOnly)
			{
				this.AddImageItem(drawArea, (this.stringLength < 23) ? "Menu.900.955" : "Menu.900.954", 0, promptType, locked: true);
			}
			else
			{
				this.AddImageItem(drawArea, "Menu.900.944", 0, promptType, locked: true);
			}
		}

		protected virtual void AddImageItem(DrawAreaControl drawArea, string key, int pos, int promptType)
		{
			this.AddImageItem(drawArea, key, pos, promptType, locked: false);
		}

		protected virtual void AddImageItem(DrawAreaControl drawArea, string key, int pos, int promptType, bool locked)
		{
			// Slot 0 is the base and any other slot is added to it, so a base of (20, 40) with an
			// offset of (80, 0) gives (100, 40).
			PointI pointI = new PointI(this.positions[0].X, this.positions[0].Y);
			if (pos != 0)
			{
				pointI.Offset(this.positions[pos]);
			}
			ImageList imageList = this.App.Images.Items("dgs");
			// The key gets ".10" for the normal bitmap and ".11" for the pressed one; without a
			// normal bitmap nothing is added.
			BitmapObject cachedImage = imageList.GetCachedImage(key + ".10");
			BitmapObject bmpDown = imageList.GetCachedImage(key + ".11");
			if (cachedImage != null)
			{
				this.AddImageItem(drawArea, imageList, pointI, key, cachedImage, bmpDown, promptType, locked);
			}
		}

		protected virtual void AddImageItem(DrawAreaControl drawArea, ImageList imageList, PointI start, string key, BitmapObject bmpUp, BitmapObject bmpDown, int promptType, bool locked)
		{
			this.AddImageItem(drawArea, imageList, start, key, bmpUp, bmpDown, promptType, locked, multiTouch: false);
		}

		protected virtual void AddImageItem(DrawAreaControl drawArea, ImageList imageList, PointI start, string key, BitmapObject bmpUp, BitmapObject bmpDown, int promptType, bool locked, bool multiTouch)
		{
			this.AddImageItem(drawArea, imageList, start, key, bmpUp, bmpDown, promptType, locked, multiTouch, scaleTheBitmap: false);
		}

		protected virtual void AddImageItem(DrawAreaControl drawArea, ImageList imageList, PointI start, string key, BitmapObject bmpUp, BitmapObject bmpDown, int promptType, bool locked, bool multiTouch, bool scaleTheBitmap)
		{
			// The start is scaled after offsetting, so offsets are in unscaled console units;
			// width and height scale only when scaleTheBitmap is set.
			start = this.ScalePoint(start);
			double imageWidth = bmpUp.Width;
			double imageHeight = bmpUp.Height;
			if (scaleTheBitmap)
			{
				imageWidth *= this.scale.X;
				imageHeight *= this.scale.Y;
			}
			DrawImage drawImage = new DrawImage(drawArea, start.X, start.Y, imageWidth, imageHeight, 0.0);
			drawImage.ID = drawArea.mcd.NextId();
			// A locked image holds one bitmap as a console background; a button gets a two-entry
			// array when a pressed bitmap exists.
			if (locked)
			{
				drawImage.SetImageType(ImageType.ConsoleBackground, key);
				drawImage.SetImageInList(bmpUp, true);
			}
			else
			{
				if (bmpDown != null)
				{
					drawImage.SetImagesArrayLength(2);
				}
				drawImage.SetImageType(ImageType.ConsoleButton, key);
				drawImage.SetImageInList(bmpUp, true);
				if (bmpDown != null)
				{
					drawImage.SetImageInList(bmpDown, false);
				}
			}
			// In full screen a locked image at the origin is stretched to the whole screen
			// rectangle instead of keeping its bitmap size.
			if (this.FullScreen && locked && start.IsEqual(0, 0))
			{
				Rectangle screenRectangle = drawArea.DcmMng.GetScreenRectangle();
				drawImage.ResizeImage(screenRectangle.Width, screenRectangle.Height, false);
			}
			else
			{
				drawImage.SetRectangle(drawImage.InsertEast, drawImage.InsertNorth, imageWidth, imageHeight);
			}
			// LinkID ties the item to its prompt type, which UpdateText and AddToConsoleLayer read
			// back.
			drawImage.LinkID = promptType;
			drawImage.IsMultiTouch = multiTouch;
			if (this.CurrentAlignment != null)
			{
				drawImage.Align(this.CurrentAlignment);
			}
			drawImage.Invalidate(drawArea);
			this.temporaryPromptObjects.Add(drawImage);
		}

		protected virtual void AddTextItem(DrawAreaControl drawArea, string text, int promptType)
		{
			bool searchSpaces = true;
			// Text longer than LineLengthMaxChars becomes two lines; when the split character
			// occurs before the limit the break is there, so with limit 10 and '|' as split
			// character "abc|defghijkl" gives "abc" and "defghijkl".
			if (this.LineLengthMaxChars > 0 && text.Length > this.LineLengthMaxChars)
			{
				int firstLineEnd = this.LineLengthMaxChars;
				int secondLineStart = this.LineLengthMaxChars;
				int splitIndex = text.IndexOf(this.SplitCharacter);
				if (splitIndex > -1 && splitIndex < firstLineEnd)
				{
					// This ends the first line just before the split character and starts the
					// second line just after it.
					firstLineEnd = splitIndex;
					secondLineStart = splitIndex + 1;
					searchSpaces = false;
				}
				if (searchSpaces)
				{
					// Otherwise the loop keeps the last two space positions, stopping at the first
					// one past the limit, and breaks at whichever is nearer the limit, a tie going
					// to the later one. With a split character absent from "aaaa bbbb cccc dddd"
					// and limit 10, spaces 9 and 14 remain, 9 is nearer, and the lines are "aaaa
					// bbbb" and "cccc dddd".
					int charIndex = 0;
					string text2 = text;
					foreach (char c in text2)
					{
						if (c == ' ')
						{
							firstLineEnd = secondLineStart;
							secondLineStart = charIndex;
							if (charIndex > this.LineLengthMaxChars)
							{
								break;
							}
						}
						charIndex++;
					}
					if (Math.Abs(this.LineLengthMaxChars - firstLineEnd) < Math.Abs(this.LineLengthMaxChars - secondLineStart))
					{
						secondLineStart = firstLineEnd + 1;
					}
					else
					{
						firstLineEnd = secondLineStart;
						secondLineStart++;
					}
				}
				this.AddTextItem(drawArea, text.Substring(0, firstLineEnd), promptType, PromptButtonType.Text01);
				this.AddTextItem(drawArea, text.Substring(secondLineStart), promptType, PromptButtonType.Text02);
			}
			else
			{
				this.AddTextItem(drawArea, text, promptType, PromptButtonType.Text01);
			}
		}

		protected virtual void AddTextItem(DrawAreaControl drawArea, string text, int promptType, PromptButtonType key)
		{
			// The PromptButtonType value is the slot index; the summed point is then scaled.
			PointI pointI = new PointI(this.positions[0].X, this.positions[0].Y);
			pointI.Offset(this.positions[(int)key]);
			pointI = this.ScalePoint(pointI);
			this.AddTextItem(drawArea, pointI, text, promptType, key, rightJustify: false);
		}

		protected virtual void AddTextItem(DrawAreaControl drawArea, PointI start, string text, int promptType, PromptButtonType key, bool rightJustify)
		{
			this.AddTextItem(drawArea, start, text, promptType, key, rightJustify, this.fontHeight);
		}

		protected virtual void AddTextItem(DrawAreaControl drawArea, PointI start, string text, int promptType, PromptButtonType key, bool rightJustify, float fontHeightIn)
		{
			// The text is created empty, then filled with the text wrapped by TextXML, with its
			// height fixed.
			DrawText drawText = new DrawText(drawArea, start.X, start.Y, "", fontHeightIn, 90f, rightJustify ? "Bottom Right" : "Bottom Left");
			drawText.ID = drawArea.mcd.NextId();
			TextXML textXML = new TextXML(310, "", text);
			drawText.HeightIsFixed = true;
			drawText.TheText = textXML.GetStoredXMLData();
			drawText.LinkID = promptType;
			drawText.Invalidate(drawArea);
			if (this.CurrentAlignment != null)
			{
				drawText.Align(this.CurrentAlignment);
			}
			this.temporaryPromptObjects.Add(drawText);
		}

		public bool HasConsoleBeenChanged(int count)
		{
			if (count == this.lastConsoleLayerCount)
			{
				return false;
			}
			return true;
		}

		protected PointI ScalePoint(PointI point)
		{
			// Each coordinate is multiplied and truncated toward zero: (100, 80) at scale (1.5,
			// 1.5) gives (150, 120), and (3, 3) at 0.5 gives (1, 1).
			return new PointI((int)(point.X * this.scale.X), (int)(point.Y * this.scale.Y));
		}

		public void PositionEntities(DrawAreaControl drawArea, double factor)
		{
			// Scales objects about the screen centre: with width 800 and factor 0.5 the east shift
			// is 200, so east 400 stays at 400 and east 0 moves to 200. Only objects whose exact
			// type is DrawImage or DrawText move; images also resize, and a factor of 1 does
			// nothing.
			if (!SurveyMaths.isequal(factor, 1.0))
			{
				Rectangle screenRectangle = drawArea.DcmMng.GetScreenRectangle();
				double eastShift = (screenRectangle.Width - screenRectangle.Width * factor) / 2.0;
				double northShift = (screenRectangle.Height - screenRectangle.Height * factor) / 2.0;
				foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
				{
					if (temporaryPromptObject.GetType() == typeof(DrawImage))
					{
						DrawImage drawImage = (DrawImage)temporaryPromptObject;
						double width = drawImage.GetWidth();
						double height = drawImage.GetHeight();
						drawImage.InsertEast = drawImage.InsertEast * factor + eastShift;
						drawImage.InsertNorth = drawImage.InsertNorth * factor + northShift;
						drawImage.ResizeImage(width * factor, height * factor, false);
					}
					else if (temporaryPromptObject.GetType() == typeof(DrawText))
					{
						DrawText drawText = (DrawText)temporaryPromptObject;
						drawText.InsertEast = drawText.InsertEast * factor + eastShift;
						drawText.InsertNorth = drawText.InsertNorth * factor + northShift;
					}
				}
			}
		}

		public void PositionEntities(DrawAreaControl drawArea)
		{
			// The gap is half of 1.5 cutter widths in screen units, raised to 100 when below 100,
			// to 200 when below 200, increased by a fifth when below 300, then cut by a tenth
			// until gap plus 100 fits within the vertical centre. A gap of 250 becomes 300 and,
			// with a centre of 500, gives a target of 800.
			if (!drawArea.DgsMng.IsEdgeFinderVisible())
			{
				return;
			}
			int gap = drawArea.DcmMng.WorldToScreenEast(drawArea.DgsMng.GetMandrelCutterWorldWidth(true) * 1.5);
			gap /= 2;
			if (gap < 100)
			{
				gap = 100;
			}
			else if (gap < 200)
			{
				gap = 200;
			}
			else if (gap < 300)
			{
				gap = gap * 120 / 100;
			}
			while (gap + 100 > drawArea.DcmMng.DisplayYCentre)
			{
				gap = gap * 9 / 10;
			}
			int targetNorth = drawArea.DcmMng.DisplayYCentre + gap;
			int northShift = 0;
			// Only the first object is inspected; the shift would move it to the target, and a
			// first object of another type leaves the shift at 0.
			foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
			{
				if (northShift != 0)
				{
					break;
				}
				if (temporaryPromptObject.GetType() == typeof(DrawImage))
				{
					northShift = targetNorth - (int)((DrawImage)temporaryPromptObject).InsertNorth;
					break;
				}
				if (temporaryPromptObject.GetType() == typeof(DrawText))
				{
					northShift = targetNorth - (int)((DrawText)temporaryPromptObject).InsertNorth;
					break;
				}
				break;
			}
			// Zero or negative shifts are ignored, so InsertNorth is only ever increased here.
			if (northShift <= 0)
			{
				return;
			}
			foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
			{
				if (temporaryPromptObject.GetType() == typeof(DrawImage))
				{
					((DrawImage)temporaryPromptObject).InsertNorth += northShift;
				}
				else if (temporaryPromptObject.GetType() == typeof(DrawText))
				{
					((DrawText)temporaryPromptObject).InsertNorth += northShift;
				}
			}
		}

		public void ClearSelectedToolKeys(DrawAreaControl drawArea)
		{
			// Deselects every object and clears the tool key matching each image's cleaned file
			// name.
			foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
			{
				if (temporaryPromptObject.Selected)
				{
					temporaryPromptObject.Selected = false;
				}
				if (temporaryPromptObject.GetType() == typeof(DrawImage))
				{
					drawArea.ToolMng.ClearSelectedToolKey(((DrawImage)temporaryPromptObject).GetCleanFileName());
				}
			}
		}

		public void UpdateText(string text)
		{
			foreach (Entity temporaryPromptObject in this.temporaryPromptObjects)
			{
				// Only the first text item linked to the current prompt is updated.
				if (temporaryPromptObject.GetType() == typeof(DrawText) && this.CurrentPrompt == (DGSToolPrompt)temporaryPromptObject.LinkID)
				{
					((DrawText)temporaryPromptObject).SetXMLText(text);
					break;
				}
			}
		}

		public bool AddToConsoleLayer(DrawAreaControl drawArea)
		{
			return this.AddToConsoleLayer(drawArea, (long)this.CurrentPrompt, this.CurrentConsoleLayerNo);
		}

		public bool AddToConsoleLayer(DrawAreaControl drawArea, long id)
		{
			return this.AddToConsoleLayer(drawArea, id, this.CurrentConsoleLayerNo);
		}

		/// <summary>
		/// The layer is made sure of before the objects are added; an id of 0 means the first
		/// object's link ID. The returned count feeds HasConsoleBeenChanged, the new startTime
		/// feeds IsExpired, and the result is true only when a layer had to be created.
		/// </summary>
		public bool AddToConsoleLayer(DrawAreaControl drawArea, long id, int layerNo)
		{
			bool result = this.CreateNextConsoleLayer(drawArea, layerNo);
			this.PositionEntities(drawArea);
			if (id == 0L && this.temporaryPromptObjects.Count > 0)
			{
				Entity entity = (Entity)this.temporaryPromptObjects[0];
				id = entity.LinkID;
			}
			this.CurrentPrompt = (DGSToolPrompt)id;
			this.lastConsoleLayerCount = drawArea.LayerMng.AddToNextConsoleLayer(id, this.temporaryPromptObjects, layerNo);
			this.ClearSelectedToolKeys(drawArea);
			this.startTime = DateTime.Now;
			return result;
		}

		public void ResetConsoleLayer(DrawAreaControl drawArea)
		{
			this.ResetConsoleLayer(drawArea, this.CurrentConsoleLayerNo);
		}

		public void ResetConsoleLayer(DrawAreaControl drawArea, int layerNo)
		{
			// Has the layer manager rebuild the console menu layer for the current number and
			// marks no prompt active, so IsPromptActive turns false.
			drawArea.LayerMng.CreateConsoleMenuLayer(true, this.CurrentConsoleLayerNo);
			this.CurrentPrompt = DGSToolPrompt.NoPrompt;
			this.ClearSelectedToolKeys(drawArea);
		}

		private bool CreateNextConsoleLayer(DrawAreaControl drawArea, int layerNo)
		{
			// A missing layer is created with the false flag and reported as true; an existing one
			// is left as it is.
			Layer consoleLayer = drawArea.LayerMng.GetConsoleLayer(layerNo);
			if (consoleLayer == null)
			{
				drawArea.LayerMng.CreateConsoleMenuLayer(false, this.CurrentConsoleLayerNo);
				return true;
			}
			return false;
		}
	}
}
