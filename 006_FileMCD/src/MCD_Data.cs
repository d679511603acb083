/*
 * Reads and writes an MCD drawing file as one binary stream, keeping the results in the public
 * fields and lists. ReadMCDFile fills these in a fixed order: the file header fields, the points,
 * the symbols, the line styles, and then layers until the stream ends. WriteMCDFile writes the
 * same sections back in the same order from those fields and lists. It needs them filled first, by
 * ReadMCDFile or by the caller. The fields symbol, symbolline, symbolarc, currentPoint and the
 * layer* fields serve as scratch in both methods and keep the last item handled.
 */
using System.Collections;
using System.IO;

namespace File_MCD
{
	public partial class MCD_Data
	{
		protected uint NextPoint;
		public string fileName;
		public FileStream fs;
		public MemoryStream mem;
		public BinaryReader memr;
		public BinaryWriter memwtr;
		public ushort release;
		public ushort symbolcount;
		public ushort linestylecount;
		public uint lowpoint = 4294967295U;
		public uint filesizepoints;


        public MCD_Data()
        { }

        public MCD_Data(string FileName)
		{
			fileName = FileName;
		} 


		public void Name(string FileName)
		{
			fileName = FileName;
		} 


		
		public uint ptno;
		public uint highpoint;
		public byte version;
		public string currentlayer;
		public MCsymbol symbol;
		public MCsymbol linestyle;
		public MClinesym symbolline;
		public MCarcsym symbolarc;
		public MCfilept currentPoint;
		
		public MClayer layer;
		public MCpoint layerpoint;
		public MCline layerline;
		public MCarc layerarc;
		public MCtext layertext;


		//Lists of points, symbols, and lines


		public MCheader MChead;
		public MCsymbol MCsymbol;
		
		public ArrayList MCfileptlist;
		/// <summary>
		/// Each symbol is followed here by its nlins line entries and then its narcs arc entries,
		/// so the list is flat. For example, a symbol with nlins 2 and narcs 1 takes four slots:
		/// symbol, line, line, arc. MClinestylelist has the same layout.
		/// </summary>
		public ArrayList MCsymbollist;
		public ArrayList MClinestylelist;
		public ArrayList MClayerlist;
		
		/// <summary>
		/// When the file does not exist nothing is read, and the fields and lists keep their
		/// previous values, which are null before any load.
		/// </summary>
		public void ReadMCDFile()
		{
			if (File.Exists(fileName))
			{
				using (BinaryReader rdr = new BinaryReader(File.Open(fileName,FileMode.Open)))
				{
				
				release = rdr.ReadUInt16();
				// These 2 bytes are read and discarded; WriteMCDFile writes zero in their place.
				rdr.ReadBytes(2);
				currentlayer = MCDtools.CharToString(rdr,20);
				version = rdr.ReadByte();
				ptno = rdr.ReadUInt32();
				MChead = new MCheader();
				MChead.Load(rdr);
				
				MCfileptlist = new ArrayList();
				
				// ptno is the point count here, and each point record begins with its own 4-byte
				// number before its body.
				for(int i=0; i<ptno;i++)
				{
					currentPoint = new MCfilept();
					
					currentPoint.ptno = rdr.ReadUInt32();
					currentPoint.Load(rdr);
					MCfileptlist.Add(currentPoint);
				}
				
				
				
				
				MCsymbollist = new ArrayList();
				MClinestylelist = new ArrayList();
				
				symbolcount = rdr.ReadUInt16();
				// A 2-byte field after each count is skipped, mirrored by the zero written after
				// the counts in WriteMCDFile.
				rdr.ReadUInt16();
				
				for (int i=0 ; i< symbolcount; i++)
				{
					symbol = new MCsymbol();
					symbol.Load(rdr);
					MCsymbollist.Add(symbol);
					
					
					for (int j=0 ; j < symbol.nlins;j++)
					{
						symbolline = new MClinesym();
						symbolline.Load(rdr);
						MCsymbollist.Add(symbolline);
					}
					
					for (int j = 0 ; j < symbol.narcs;j++)
					{
						symbolarc = new MCarcsym();
						symbolarc.Load(rdr);
						MCsymbollist.Add(symbolarc);
					}
				}

                linestylecount = rdr.ReadUInt16();
				rdr.ReadUInt16();
				for (int i=0 ; i< linestylecount; i++)
				{
					symbol = new MCsymbol();
					symbol.Load(rdr);
					MClinestylelist.Add(symbol);
                    
                    
					for (int j=0 ; j < symbol.nlins;j++)
					{
						symbolline = new MClinesym();
						symbolline.Load(rdr);
						MClinestylelist.Add(symbolline);
					}
					
					for (int j = 0 ; j < symbol.narcs;j++)
					{
						symbolarc = new MCarcsym();
						symbolarc.Load(rdr);
						MClinestylelist.Add(symbolarc);
					}
				}
				
				MClayerlist = new ArrayList();
				
				// Layers have no count in the file, so reading continues until the stream position
				// reaches the end. Each layer header gives the counts of the points, lines, arcs
				// and texts that follow it.
				while (rdr.BaseStream.Position != rdr.BaseStream.Length)
				{
					
					layer = new MClayer();
					layer.Load(rdr);
					MClayerlist.Add(layer);
					
					
					
					layer.CreateLists();
					for (int i=0;i<layer.npts;i++)
					{
						layerpoint = new MCpoint();
						
						
						layerpoint.Load(rdr);
						layer.points.Add(layerpoint);
					}
					
					for (int i=0 ; i<layer.nlins;i++)
					{
						layerline = new MCline();
						layerline.Load(rdr);
						layer.lines.Add(layerline);
					}
					
					for (int i=0;i<layer.narcs;i++)
					{
						layerarc = new MCarc();
						layerarc.Load(rdr);
						layer.arcs.Add(layerarc);
					}
					
					for (int i=0;i<layer.ntxts;i++)
					{
						layertext = new MCtext();
						layertext.Load(rdr);
						layer.texts.Add(layertext);
					}
				}
				}
			}
		}
		
		public void WriteMCDFile()
		{
			// FileMode.Create replaces any existing file with the same name.
			using (BinaryWriter wtr = new BinaryWriter(File.Open(fileName,FileMode.Create)))
			{
			
			wtr.Write(release);
			ushort dummy = 0;
			wtr.Write(dummy);
			MCDtools.StoreString(wtr,20,currentlayer);
			wtr.Write(version);
			wtr.Write(ptno);
			MChead.Save(wtr);
			
			// ptno is used as the count, so MCfileptlist must hold at least ptno entries in file
			// order.
			for(int i=0;i<ptno;i++)
			{
				currentPoint = (MCfilept) MCfileptlist[i];
				wtr.Write(currentPoint.ptno);
				currentPoint.Save(wtr);
			}
			
			wtr.Write(symbolcount);
			wtr.Write(dummy);
			
			// j walks the flat list, so each symbol's nlins and narcs must match the entries that
			// follow it. Otherwise a cast fails or later records shift.
			int j = 0;
			
			for (int i = 0;i<symbolcount;i++)
			{
				symbol = (MCsymbol)MCsymbollist[j++];
				symbol.Save(wtr);
				for (int k = 0;k< symbol.nlins;k++)
				{
					symbolline = (MClinesym)MCsymbollist[j++];
					symbolline.Save(wtr);	
				}
				for (int k = 0; k < symbol.narcs; k++)
				{
					symbolarc = (MCarcsym) MCsymbollist[j++];
					symbolarc.Save(wtr);
				}
			}
			
			j = 0;
			wtr.Write(linestylecount);
			wtr.Write(dummy);
			
			for (int i=0;i<linestylecount;i++)
			{
				symbol = (MCsymbol) MClinestylelist[j++];
				symbol.Save(wtr);
				for (int k = 0;k<symbol.nlins;k++)
				{
					symbolline = (MClinesym) MClinestylelist[j++];
					symbolline.Save(wtr);
				}
				for (int k = 0; k< symbol.narcs;k++)
				{
					symbolarc = (MCarcsym) MClinestylelist[j++];
					symbolarc.Save(wtr);
				}	
			} 
			
			// Layers are written with no count before them, which matches the reader's
			// end-of-stream loop.
			foreach (MClayer l in MClayerlist) 
			{
				
				l.Save(wtr,(int)l.ntxts);
				
				foreach (MCpoint p in l.points) 
				{
					p.Save(wtr);
				}
				
				foreach(MCline ln in l.lines)
				{
					ln.Save(wtr);
				}
				
				foreach(MCarc a in l.arcs) 
				{
					a.Save(wtr);
				}
				
				foreach(MCtext t in l.texts)
				{  
					t.Save(wtr,t.str,t.rot,t.texttype,t.chain);
				}
				
				
			}
			}
		}
	}
}
