/*
 * Drawing-task manager that keeps two arrays of '1'/'0' readout flags, ReadoutsSave for the user's
 * choices and ReadoutsVisible for what is shown now. ToggleEvent reacts to move, bearing,
 * distance, layer, point and hide events by switching readouts on or off in ReadoutsVisible only,
 * and RestoreReadoutVisible or EndMove copy the saved flag back. IsImageControlVisible maps each
 * readout button to its slot, and IsReadoutReadonly turns editable point buttons into ".Edit"
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonSettings;
using JaltaRa;

namespace DrawTools
{
	public class ToolMCTDrawManager: TaskManagerBase
	{
		bool HideZAxis;
 		/// <summary>
 		/// Indexed by readout slot, with slots 1 to 8 used below. Until SetReadouts runs the
 		/// entries are '\0', which IsReadoutVisible treats as hidden.
 		/// </summary>
 		public char[] ReadoutsVisible = new char[CSconstants.NUMBER_OF_READOUTS];
		public char[] ReadoutsSave = new char[CSconstants.NUMBER_OF_READOUTS];

        int places = 2;

        //instantiate
        public ToolMCTDrawManager(string currentSetName,  DrawControlManager dcm)
            :base(currentSetName, dcm, DgsTaskType.DrawTask)
        {
			HideZAxis = dcm.DGS.hideAxisZ;

			// Three decimal places for metric distances, four otherwise.
			places = (dcm.PgmSet.DistanceMetric) ? 3 : 4;

			// Pushes a first event so CurrentEvent is set from construction on.
			AddEvent(currentSetName,  null);
		}

		/// <summary>
		/// Clears the manager only when asked; pgmset is not read here.
		/// </summary>
		public override void SaveCommonSettings(CurrentSettings pgmset,bool clear)
		{
			//GENERAL:
			if (clear)
			{
				Clear();
			}
		}

        public override void SetReadouts(string switches)
        {
            // Copies the first NUMBER_OF_READOUTS characters into both arrays so visible and saved
            // start equal; a shorter string makes CopyTo throw ArgumentOutOfRangeException.
            switches.CopyTo(0, this.ReadoutsVisible, 0, this.ReadoutsVisible.Length);

			switches.CopyTo(0, this.ReadoutsSave, 0, this.ReadoutsSave.Length);
        }


        public override string GetReadoutVisible()
        {
            return StringTools.CharArrayToString(ReadoutsVisible);
        }

        public override void SetReadoutVisible(int ix, bool visible)
        {
                // Writes both arrays, making the change permanent rather than temporary.
                ReadoutsSave[ix] = ReadoutsVisible[ix] = (visible) ? '1' : '0';
		}

        public override bool IsReadoutVisible(int ix)
        {
			return ReadoutsVisible[ix] == '1';
		}

        public override void RestoreReadoutVisible(int ix)
        {
			ReadoutsVisible[ix] = ReadoutsSave[ix];
		}

        /// <summary>
        /// Temporary changes touch ReadoutsVisible only, so RestoreReadoutVisible can undo them
        /// from ReadoutsSave.
        /// </summary>
        public override void SetTemporaryReadoutVisible(int ix)
        {
			ReadoutsVisible[ix] = '1';
		}

        public override void SetTemporaryReadoutInVisible(int ix)
        {
			ReadoutsVisible[ix] = '0';
		}

        /// <summary>
        /// Editable point fields get ".Edit" appended through the ref parameter and report not
        /// read-only; that suffixed form is the key StartEdit in DgsEditManagerBase expects for the
        /// point code. The listed menu ids and point count are read-only, and anything else goes to
        /// the base class.
        /// </summary>
        public override bool IsReadoutReadonly(ref string cmd)
        {

            switch (cmd)
            {
                case(IdAttributeDrawn.ButtonPointFilterNum):
                case(IdAttributeDrawn.ButtonPointFilterE):
                case(IdAttributeDrawn.ButtonPointFilterN):
				case(IdAttributeDrawn.ButtonPointCode):
					cmd = cmd + ".Edit";
					break;
                
				case("Menu.400.447"):
                case(IdAttributeDrawn.ButtonPointCount):
                case("Menu.400.436"):
					return true;
                default:
                    return base.IsReadoutReadonly(ref cmd);
			}
			return false;
		}

        public override bool IsDirty(){return true;}
        #region control set image positions


        /// <summary>
        /// Hides the control when the current event lists its image key as hidden; otherwise
        /// position and visibility are left as they are.
        /// </summary>
        public override void SetControlPositionOrVisible(char variant, DrawImage control, string imageKey)
        {
            //COMMON FOR ALL SCREENS:
            if (CurrentEvent != null && CurrentEvent.IsControlHidden(imageKey))
            {
                control.Visible = false;
                return;
            }
        }




        #endregion

        #region Builder Events		
        /// <summary>
        /// Two keys share slot 1 and slot 0 is never consulted; keys not listed keep the visibility
        /// passed in.
        /// </summary>
        public override bool IsImageControlVisible(string key, bool visible)
        {
            switch (key)
            {
                case ("Menu.400.436"):
                case (IdAttributeDrawn.ButtonPointCode):
                    return ReadoutsVisible[1] == '1';
                case (IdAttributeDrawn.ButtonPointOptions):
                    return ReadoutsVisible[2] == '1';
                case ("Menu.400.443"):
                    return ReadoutsVisible[3] == '1';
                case (IdAttributeDrawn.ButtonPointFilterNum):
                    return ReadoutsVisible[4] == '1';
                case (IdAttributeDrawn.ButtonPointFilterE):
                    return ReadoutsVisible[5] == '1';
                case (IdAttributeDrawn.ButtonPointFilterN):
                    return ReadoutsVisible[6] == '1';
                case ("Menu.400.448"):
                    return ReadoutsVisible[7] == '1';
                case (IdAttributeDrawn.ButtonPointCount):
                    return ReadoutsVisible[8] == '1';
                default:
                    return visible;
            }
        }
        #endregion

        /// <summary>
        /// Drops one display event and returns false when there was none.
        /// </summary>
        public override bool ResetDisplay()
        {
            if (DisplayEvents.Count>0)
            {
                DisplayEvents.Pop(); 
                return true;
            }
            return false;
        }

        /// <summary>
        /// The result tells the caller whether a refresh is wanted: most branches return true only
        /// when they changed a flag, while HideAll, ShowLayer and ShowPoint always return true and
        /// EndMove always returns false.
        /// </summary>
        public override bool ToggleEvent(string controlId)
		{
            if (controlId == TaskEvents.RedrawNow) //dirty redraw done
			{
                return false;
			}
			else if (controlId == IdAttributeDrawn.ButtonClear)
			{
                return false;
			}
            else //non-draw events
            {
                // Main menu keys change no readouts.
                if (controlId.StartsWith(IdControlManager.NameMainMenuKey))
                {
                    //not required
                    return false;
                }

                if (controlId == TaskEvents.StartMove)
                {
                    // If any of slots 4 to 6 is hidden, all three are shown temporarily.
                    if (!IsReadoutVisible(4) ||
                      ! IsReadoutVisible(5) ||
                      ! IsReadoutVisible(6) )
                    {
                        SetTemporaryReadoutVisible(4);//reverse dependance
                        SetTemporaryReadoutVisible(5);
                        SetTemporaryReadoutVisible(6);
                        return true;
                    }
                }
                else if (controlId == TaskEvents.StartMoveH)//move in progress
			    {
                    // Slot 4 goes back to its saved flag: saved '0' but shown by StartMove becomes
                    // '0' again, while slot 5 is forced on.
                    if (IsReadoutVisible(4)){RestoreReadoutVisible(4);}
				    if (!IsReadoutVisible(5))
				    {
					    SetTemporaryReadoutVisible(5);
					    return true;
				    }
			    }
                else if (controlId == TaskEvents.StartMoveV)//move in progress
                {
                    if (IsReadoutVisible(5)){RestoreReadoutVisible(5);}
                    if (!IsReadoutVisible(4))
                    {
                        SetTemporaryReadoutVisible(4);
                        return true;
                    }
                }
                else if (controlId == TaskEvents.EndMove)
                {
                    // Ends a move by returning slots 4 to 6 to the user's saved flags.
                    RestoreReadoutVisible(4);
                    RestoreReadoutVisible(5);
                    RestoreReadoutVisible(6);
                }
                else if (controlId == TaskEvents.ShowDistance)
                {
                    if (!IsReadoutVisible(3))
                    {
                        SetTemporaryReadoutVisible(3);
                        return true;
                    }
                }
                else if (controlId == TaskEvents.ShowBearingDistance)
			    {
				    // Shows both bearing and distance slots if either one is hidden.
				    if (! IsReadoutVisible(2) || ! IsReadoutVisible(3))
				    {
					    SetTemporaryReadoutVisible(2);
					    SetTemporaryReadoutVisible(3);
					    return true;
				    }
			    }
                else if (controlId == TaskEvents.HideBearingDistance) 
                {
                    if (IsReadoutVisible(2) || IsReadoutVisible(3))
                    {
                        SetTemporaryReadoutInVisible(2);
                        SetTemporaryReadoutInVisible(3);
                        return true;
                    }
                }
                else if (controlId == TaskEvents.HideAll)
                {
                    // Hides slots 1 to 8 in ReadoutsVisible only, so saved flags survive;
                    // SelectObject calls this before ShowPoint or ShowLayer.
                    for(int i = 1 ; i < 9; i++)//reverse dependance
                    {
                        if (IsReadoutVisible(i))
                        {
                            SetTemporaryReadoutInVisible(i);
                        }
                    }
                    return true;
                }
                else if (controlId == TaskEvents.ShowBearing)
                {
                    if(!IsReadoutVisible(2))
                    {
                        SetTemporaryReadoutVisible(2);
                        return true;
				    }
                }
                else if (controlId == TaskEvents.ShowLayer)
                {
                    if (!IsReadoutVisible(8))
                    {
                        SetTemporaryReadoutVisible(8);//reverse dependance
                    }
                    return true;
                }
                else if (controlId == TaskEvents.ShowPoint)
                {
                    // A selected point needs slots 1, 2 and 8 shown.
                    if (!IsReadoutVisible(1))
                    {
                        SetTemporaryReadoutVisible(1);//reverse dependance
                    }
                    if (!IsReadoutVisible(2))
                    {
                        SetTemporaryReadoutVisible(2);//reverse dependance
                    }
                    if (!IsReadoutVisible(8))
                    {
                        SetTemporaryReadoutVisible(8);//reverse dependance
                    }
                    return true;
                }
            }

			return false;
		}
        
        public override ConsoleMenuEvent AddEvent(string controlId, PointD currentPoint)//Event is calculated from changed data
		{
			// Creates a new event with a fixed argument of 1 and pushes it; currentPoint is not
			// used.
			CurrentEvent = new ConsoleMenuEvent(controlId, 1);
            MenuEvents.Push(CurrentEvent);
			return CurrentEvent;
		}


    }
}
