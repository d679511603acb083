/*
 * Drives a Sokkia-protocol instrument (DATAREC 3) over a serial link, with branches for Pentax
 * models that share the protocol. SendStationCommands builds a "/Dc" angle command and sends it
 * through WriteCommandLine, or shows it as an alert. The observation readers send a request, read
 * the reply into the inherited works buffer and split it with strtok, using space-separated scaled
 * integers for PENTAX and comma-separated fields otherwise. Results and errors go back through glb
 * fields as well as return values.
 */
using System;
using System.ComponentModel;
using Base;

namespace JaltaRa.DataRecorder
{
	public class InstrumentSokkia :InstrumentBase
    {
		public InstrumentSokkia(object owner, int model) : base(owner, model)
		{
        }

        public override int SendStationCommands(SerialDataCommand glb, SerialPortManager comport,
												string func, object sender)
		{
            const int SOKKIA_COM = 3;
            const int PENTAX = 1;
            BackgroundWorker bw = GetBackgroundWorker(sender);
			string workcom="";
			double hd = 0, dd = 0, mm = 0, ss = 0;
			bool blnResponseReceived=true;

			// The bearing is split and rejoined below, so the command carries the rejoined value.
			ss = glb.brg;
			SurveyMaths.dms(ss, ref hd, ref dd, ref mm);
			
			if (!comport.InstrumentDisabled)
			{
				if (glb.DATAREC == SOKKIA_COM)
				{
					ss = SurveyMaths.dmsjoin(hd, dd, mm);
					if (glb.pentax != PENTAX)
					{
						// %07.4lf pads to seven characters, so a value of 5.5 gives "/Dc 05.5000"
						// followed by CRLF.
						Tools.StrCopy(ref workcom, Tools.MCsprintf("/Dc ", "%07.4lf", ss, "\r\n"));
						glb.command2 = this.GetMessageLine("setup", glb);
						if (func=="alert"){
							// A declined alert counts as a failure unless glb.PromptNo is set.
							if ( ! (DisplayUserAlert(glb, 0) || glb.PromptNo))
                                blnResponseReceived = false;
						} else if (func=="send") {
							if (WriteCommandLine(workcom, comport, glb, sender) == -1)
                                blnResponseReceived = false;
						}
					}
				}
			}
			// The manual-set prompt appears only for a disabled instrument, with the rejoined
			// bearing in %8.4lf form.
			if (blnResponseReceived && func == "alert" && comport.InstrumentDisabled)
			{
				Tools.StrCopy(ref glb.command2, 
					Tools.GetStringResource(this.GetMsg("Point instrument to backsight and manually set "), 0, 0));
				Tools.StrCat(ref glb.command2,Tools.MCsprintf("", "%8.4lf", SurveyMaths.dmsjoin(hd, dd, mm), ""));
				DisplayUserAlert(glb, 0);
			}
			
			Tools.StrCopy(ref glb.command1, workcom);
			glb.ResponseReceived = blnResponseReceived;
			if (!blnResponseReceived)
				return 0;
			return 1;
		}

        /// <summary>
        /// Builds only a user message and sends nothing, so command1 is cleared and the method
        /// returns 1. For "sendScan" the bearing comes from glb.ha; otherwise the vertical angle is
        /// SurveyMaths.polar of the height difference (station height plus instrument height, less
        /// target height plus prism height) and the distance, plus 90.
        /// </summary>
        public override int SendSetoutCommands(SerialDataCommand glb, SerialPortManager comport,
													  string func, object sender)
		{
            BackgroundWorker bw = GetBackgroundWorker(sender);
			string workcom="";
			double hd = 0, dd = 0, mm = 0, ss = 0, lt = 0;
			bool blnResponseReceived=true;

			if (func == "sendScan")
			{
				glb.brg = glb.ha;
				ss = glb.va;
			}
			else
			{
				SurveyMaths.polar((glb.h + glb.instrumentHeight) - (glb.ht + glb.prismht), 
					glb.dst, ref ss, ref lt);
				ss = ss + 90.0;
			}
			SurveyMaths.dms(glb.brg, ref hd, ref dd, ref mm);
			glb.brg = SurveyMaths.dmsjoin(hd, dd, mm);
			SurveyMaths.dms(ss, ref hd, ref dd, ref mm);
			ss = SurveyMaths.degrees(SurveyMaths.dmsjoin(hd, dd, mm));

			// msg01 is set just before the test, so only glb.position decides whether the message
			// is written.
			glb.msg01 = true;

			if ((glb.msg01) && (glb.position))
			{
				Tools.StrCopy(ref glb.command2, Tools.MCsprintf("Turn to bearing ", 
					"%8.4lf", glb.brg, ""));
				Tools.StrCat(ref glb.command2, Tools.MCsprintf(
					", put prism on line at ", "%-8.3lf", glb.dst, ""));
			}

			Tools.StrCopy(ref glb.command1, workcom);
			glb.ResponseReceived = blnResponseReceived;
			if (!blnResponseReceived)
				return 0;
			return 1;
		}

        /// <summary>
        /// Writes data as one string when DATAREC is 3 and returns -1 only if that write fails.
        /// command2 takes the current works buffer, which this method does not refresh.
        /// </summary>
        public override int WriteCommandLine(string data, SerialPortManager comport, SerialDataCommand glb, object sender)
		{
            const int SOKKIA_COM = 3;
		    BackgroundWorker bw = GetBackgroundWorker(sender);

            if (glb.DATAREC == SOKKIA_COM
                && comport.WriteSerialString(data) == -1) return -1;
            Tools.StrCopy(ref glb.command2, works);
			return 1;
		} 

        public override double GetObservationLine(SerialDataCommand glb, ref double va, ref double sd,
														 SerialPortManager comport, object sender)
		{
            const int SOKKIA_COM = 3;
            const int PENTAX = 1;
            const int PENTAXR300N = 3;
            const int DC1 = 17;
            const int DC2 = 18;
            const int CR = 13;
            const int LF = 10;
			string Wcom;
			double ha = 0;
		    var bw = GetBackgroundWorker(sender);

			try
			{
				if (glb.DATAREC == SOKKIA_COM)
				{
					// Both Pentax models request with a single DC1 character (17); other
					// instruments get "Ea" followed by CR and LF.
					if (glb.pentax == PENTAX || glb.pentax == PENTAXR300N)
						Tools.sprintf(ref works, "%c", new object[] { DC1 });
					else
						Tools.sprintf(ref works, "Ea%c%c", new object[] { CR, LF });

					Tools.StrCopy(ref glb.command1, works);
					if (comport.WriteSerialString(works) == -1)
						return -1;

					if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
						return -1;
					glb.RecordReceivedCommand(works);
					if (Tools.StrLen(works) == 0)
						glb.TimeOut = true;
					else
					{
						// Only PENTAX uses the space-separated format, so PENTAXR300N sends DC1
						// but is parsed as comma fields.
						if (glb.pentax == PENTAX)
						{
							Wcom = strtok(works, " "); //* sd */
							// Raw integers are scaled, so "12345 900000 1234567" gives sd 12.345,
							// va 90.0 and ha 123.4567.
							sd = Tools.MCatof(Wcom) / 1000.0;
							Wcom = strtok(null, " "); //* va */
							va = Tools.MCatof(Wcom) / 10000.0;
							Wcom = strtok(null, " "); //* ha */
							ha = Tools.MCatof(Wcom) / 10000.0;

							// After a PENTAX reply is parsed, DC2 (18) is sent without checking
							// the result.
							Tools.sprintf(ref works, "%c", new object[] { DC2 });
							comport.WriteSerialString(works);
						}
						else
						{
							// Fields 0 to 3 are skipped; slope distance, vertical angle and
							// horizontal angle are fields 4, 5 and 6.
							Wcom = strtok(works, ","); //*  0.site no */
							Wcom = strtok(null, ","); //*  1. r1 number */
							Wcom = strtok(null, ","); //*  2.r2 number */
							Wcom = strtok(null, ","); //* 3.ht */
							Wcom = strtok(null, ","); //*  4. slope dist */
							sd = Tools.MCatof(Wcom);
							Wcom = strtok(null, ","); //*  5.va */
							va = Tools.MCatof(Wcom); 
							Wcom = strtok(null, ","); //*  6.ha */
							ha = Tools.MCatof(Wcom);
						}
					}
				}
			}
			catch (Exception ex)
			{
				glb.Error = true;
				glb.Cancel = true;
				glb.ErrorText = ex.Message;
			}
			Tools.StrCopy(ref glb.command2, works);
			// A zero slope distance, including one left from a failed parse, sets Error and
			// returns -1 instead of the angle.
			if (SurveyMaths.iszero(sd) == false)
				return ha;
			glb.Error = true;
			return -1;
		}

        /// <summary>
        /// Requests with DC1 for both Pentax models or "Ee" plus CRLF otherwise, and returns 0 when
        /// DATAREC is not 3 or -1 when the read fails.
        /// </summary>
        public override double GetObservationHA(SerialDataCommand glb, SerialPortManager comport, object sender)
        {
            const int SOKKIA_COM = 3;
            const int PENTAX = 1;
            const int PENTAXR300N = 3;
            const int DC1 = 17;
            const int CR = 13;
            const int LF = 10;
            double ha = 0;
            var bw = GetBackgroundWorker(sender);
            if (glb.DATAREC == SOKKIA_COM)
            {
                if (glb.pentax == PENTAX || glb.pentax == PENTAXR300N)
                    Tools.sprintf(ref works, "%c", new object[] { DC1 });
                else
                    Tools.sprintf(ref works, "Ee%c%c", new object[] { CR, LF });

                comport.WriteSerialString(works);
                if (comport.ReadData(ref works, bw, ref glb.Cancel) == 0)
                    return -1;
                glb.RecordReceivedCommand(works);

                if (glb.pentax == PENTAX)
                {
                    strtok(works, " "); //* sd */
                    strtok(null, " "); //* va */
                    // PENTAX takes the third space-separated field, scaled by 1/10000 as in the
                    // full observation.
                    ha = Tools.MCatof(strtok(null, " ")) / 10000.0; //* ha */
                }
                else
                {
                    strtok(works, ","); //* site no */
                    strtok(null, ","); //* prism no */
                    strtok(null, ","); //* prism const */
                    strtok(null, ","); //* ht */
                    strtok(null, ","); //* sd */
                    // The value taken here is field 6, which the full observation reads as the
                    // horizontal angle.
                    strtok(null, ","); //* va */
                    ha = Tools.MCatof(strtok(null, ",")); //* ha */
                }
            }
            return ha;
        }

        /// <summary>
        /// Reads nothing: it returns 0 in every case and sets glb.Error when DATAREC is 3.
        /// </summary>
        public override double GetInstrumentHeightLine(SerialDataCommand glb, SerialPortManager comport, object sender)
		{
            const int SOKKIA_COM = 3;
			double ih = 0;
		    var bw = GetBackgroundWorker(sender);
		    if (glb.DATAREC == SOKKIA_COM)
			{
				glb.Error = true;
				return ih;
			}
			return ih;
		} 
	}
}
