/*
 * Keyboard, number-pad and move-menu identifiers in the 800 range, with None as 0.
 */
namespace ControlManagerConsole
{
	public enum Keyboard800  
	{
        None = 0,
        Background = 800,
        LowerCase = 801,
        UpperCase = 802,
        NumberPadStandard = 803,
        NumberPadInput1 = 804,
        /// <summary>
        /// Button-size variants sit at 810–811 for the keyboard and at 820–821 for the number pad.
        /// </summary>
        SmallButtonKeyBoard = 810,
        LargeButtonKeyBoard = 811,
        SmallButtonNumberPad = 820,
        LargeButtonNumberPad = 821,
        MoveMenuOverlay = 830,
        MoveMenuBack = 831,
        MoveMenuDone = 832,
        MoveMenuNewZero = 833,
        MoveMenuMoveDrawing = 834,
        MoveMenuSwitchMove = 836,
        MoveMenuSwitchArrow = 837,
        MoveMenuText01 = 838,
        MoveMenuAxisNS = 839,
        MoveMenuAxisEW = 840,
        /// <summary>
        /// Twelve _M arrow values run from 841 through 852, in four groups of three sharing the N,
        /// E, S and W prefixes.
        /// </summary>
        MoveArrowN_L_M = 841,
        MoveArrowN_M_M = 842,
        MoveArrowN_S_M = 843,
        MoveArrowE_L_M = 844,
        MoveArrowE_M_M = 845,
        MoveArrowE_S_M = 846,
        MoveArrowS_L_M = 847,
        MoveArrowS_M_M = 848,
        MoveArrowS_S_M = 849,
        MoveArrowW_L_M = 850,
        MoveArrowW_M_M = 851,
        MoveArrowW_S_M = 852,
        /// <summary>
        /// The matching _I names run from 861 through 872, each 20 above its _M counterpart.
        /// </summary>
        MoveArrowN_L_I = 861,
        MoveArrowN_M_I = 862,
        MoveArrowN_S_I = 863,
        MoveArrowE_L_I = 864,
        MoveArrowE_M_I = 865,
        MoveArrowE_S_I = 866,
        MoveArrowS_L_I = 867,
        MoveArrowS_M_I = 868,
        MoveArrowS_S_I = 869,
        MoveArrowW_L_I = 870,
        MoveArrowW_M_I = 871,
        MoveArrowW_S_I = 872,
        /// <summary>
        /// ButtonToolWear is 8341, which lies outside the 800–872 span of every other member.
        /// </summary>
        ButtonToolWear = 8341
    }
}
