/*
 * Defines integer ID codes for menus and buttons, grouped so each enum's values fall in the
 * hundred its name ends with: the main menu in the 100s, work setup in the 200s and settings in
 * the 300s, plus a small calculation type. Explicit values keep each code tied to its member
 * whatever the declaration order. Gaps in the numbering are not members, so casting such an int
 * gives an unnamed value that Enum.IsDefined rejects.
 */
namespace ControlManagerConsole
{
	// ================================================================================
	// Enumerations
	// ================================================================================
	public enum MainMenu100
	{
		/// <summary>
		/// No member is 0, so a default MainMenu100 field holds a value with no name; 109 is also
		/// skipped before Standby.
		/// </summary>
		WorkSetup			= 101,
		FiledDrawings		= 102,
		Draw				= 103,	
		Cut					= 104,
		Trace				= 105,
		Settings			= 106,

		NewDrawingClose		= 107,
		NewDrawingRename	= 108,

		Standby				= 110,
	}

	public enum WorkSetupMenu200
	{
		/// <summary>
		/// None is 0, outside the 2xx range, so a default WorkSetupMenu200 field equals None.
		/// </summary>
		None				    = 0,
		WorkSetupCircle	        = 210,
		WorkSetupXY		        = 220,
		WorkSetupLatheRef	    = 221,
		WorkSetupLatheTool	    = 222,    
		WorkSetupLatheOffset    = 223,
        // Angle setup prompts and buttons
        PressSetupDone          = 224,
        PressOrder              = 225,
        ContinueAssignment      = 226,
        PressAlignedWithStation = 227,
        EdgeAssignment          = 228,
        PressSetupDone2         = 229,
		WorkSetupStraight	    = 230,
		ArrowN				    = 231,
		ArrowE				    = 232,
		ArrowS				    = 233,
		ArrowW				    = 234,
		WorkPiece			    = 235,
        // Work piece material choices
        HardwoodImpositive      = 236,
        HardwoodNegative        = 237,
        HardDenseImpositive     = 238,
        HardDenseNegative       = 239,
		WorkSetupAngle		    = 240,
		WorkPieceVertical	    = 241,
		WorkPieceHorizontal	    = 242,
		ArrowNDouble		    = 243,
		ArrowEDouble		    = 244,
		ArrowSDouble		    = 245,
		ArrowWDouble		    = 246,
        SetupDone2              = 247,
        PressContinue           = 248,
        MakeFirstAssignment     = 249,
        TextHorzPiece           = 250,
		/// <summary>
		/// Saw1 is 251 and Saw2 is 254, leaving 252 and 253 unused.
		/// </summary>
		WorkSetupSaw1		    = 251,
		WorkSetupSaw2		    = 254,
        TextVertPiece           = 255,
        EdgeAssignmentActive    = 256,
        PressAssignmentComplete = 257,
        PressEdgeAssignment     = 258,
		HorzMidButton		    = 260,
		VertMidButton		    = 261,
		ResetButtonX		    = 262,
		ResetButtonY		    = 263,
        LatheFreezeButton       = 264,
        LatheFreezeISymbol      = 265,
        LatheXButton            = 266,
        CurrentTool             = 267,
		HorzLine			    = 270,
		VertLine			    = 271,
		HorzLineMid			    = 272,
		VertLineMid			    = 273,
		ReadoutHighlightX	    = 274,
		ReadoutHighlightY	    = 275,
		CircleTouchNumber	    = 276,
		CircleNoArrowMessage    = 277,
        // Circle setup
        ArrowPnt                = 278,
        HideHelp                = 279,
		SetupBackground		    = 280,
		SetupTitle			    = 281,
		SetupExit			    = 282,
		SetupBack			    = 283,
		ISymbol				    = 284,
		SetupDone			    = 285,
		MidButtonHelp		    = 286,
		SetupCircleTitle	    = 287,
		SetupCircleNext		    = 288,
        PointUse                = 289,
		/// <summary>
		/// Each TextPrompt suffix equals the last two digits of its value, e.g. TextPrompt93 is
		/// 293.
		/// </summary>
		TextPrompt90		    = 290,
		TextPrompt91		    = 291,
		TextPrompt92		    = 292,
		TextPrompt93		    = 293,
		TextPrompt94		    = 294,
		TextPrompt95		    = 295,
		TextPrompt96		    = 296,
		TextPrompt97		    = 297,
		TextPrompt98		    = 298,
		TextPrompt99		    = 299,
    }

	public enum WorkSetupCalculationType
	{
		/// <summary>
		/// Later members take implicit values, SetupPoint 1 and LastBearing 2, so inserting a
		/// member above them shifts their numbers.
		/// </summary>
		None = 0,
		SetupPoint,
		LastBearing,
	}

	public enum SettingsMenu300
	{
		/// <summary>
		/// Unlike WorkSetupMenu200, None here is 300 and not 0, so a default SettingsMenu300 value
		/// is 0 rather than None.
		/// </summary>
		None					= 300,
        // Language
		SettingsButtonLanguage1	= 311,
		SettingsButtonLanguage2	= 312,
        // Units
		SettingsButtonMetric	= 320,
		SettingsButtonImperial	= 321,
		SettingsButtonDecimalsM3	= 323,
		SettingsButtonDecimalsM4	= 324,
		SettingsButtonDecimalsI4	= 325,
		SettingsButtonDecimalsI5	= 326,
		// Cutter
		SettingsButtonCutOn		= 328,
		SettingsButtonCutOff	= 329,
        // Comms
		SetCommsOff				= 330,
		SetCommsUSB				= 331,
		SetCommsBT				= 332,
		// License
		SetLicence				= 333,
		// Axes
		SettingsLinearScales	= 340,
		Axis_XY					= 341,
		Axis_XZ					= 342,
		Axis_YZ					= 343,
		Axis_ZX					= 344,
		ZAxis_On				= 345,
		ZAxis_Off				= 346,
		// Axes Signs
		InvertXAxis_On			= 351,
		InvertXAxis_Off			= 352,
		InvertYAxis_On			= 353,
		InvertYAxis_Off			= 354,
		InvertZAxis_On			= 355,
		InvertZAxis_Off			= 356,
		InputXAxis				= 357,
		InputYAxis				= 358,
		InputZAxis				= 359,
        // Language
		LangAU					= 361,
		LangIT					= 362,
		LangES					= 363,
		LangUS					= 364,
		LangCH					= 365,
		LangDE					= 366,
	}
};
