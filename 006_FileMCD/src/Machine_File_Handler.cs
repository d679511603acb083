/*
 * Reads and writes fixed-size binary records for survey points and line-symbol segments. Each Load
 * reads its fields from a BinaryReader in a set order, and Save writes them back in the same
 * order. Both return the record size, so a caller can step through the file record by record.
 * Line-symbol coordinates are multiplied by MC_Constants.MCD_MILLIMETRE_CONVERT on load and
 * divided by it on save.
 */
using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;



namespace File_MCD
{
	public partial class MCfilept
	{
		public MCfilept()
		{
		}
		
		private uint _ptno;
		public virtual uint ptno
		{
			get { return _ptno; }
            set { _ptno = value; }
		}		        
		
		/// <summary>
		/// Starts at -99 until Load or a caller sets it.
		/// </summary>
		private int _circle = -99;
		public virtual int circle
		{
			get { return _circle; }
			set { _circle = value; }
		}
		
		private double _east;
		public virtual double east
		{
			get { return _east; }
            set { _east = value; }
		}
		
		private double _north;
		public virtual double north
		{
			get { return _north; }
            set { _north = value; }
		}	
		
		private float _height;
		public virtual float height
		{
			get { return _height; }
            set { _height = value; }   
		}
		
		private string _code;
		public virtual string code
		{
		    get { return _code; }
            set { _code = value; }
		}
		
		private char _cont;
		public virtual char  cont 
		{
			get {	return _cont; }
            set { _cont = value; }
		}
		
		public int Load(BinaryReader rdr)
		{
			// The point number before the record is read by the caller (4 bytes, 2 in release 1).
			east = rdr.ReadDouble();
			north =    rdr.ReadDouble();
			// Height is stored as an 8-byte double but held as a float, so reading narrows it to
			// float precision.
			height = (float) rdr.ReadDouble();
			code    =  MCDtools.CharToString(rdr,21);

            // Codes are kept in upper case, so "jz" is held as "JZ"; a null or empty code is left
            // as read.
            if (!string.IsNullOrEmpty(code) && code != code.ToUpper())
                code = code.ToUpper();

			
			// These three bytes are skipped; Save fills the matching gap by passing an empty
			// string to StoreString.
			rdr.ReadByte();
            rdr.ReadByte();
            rdr.ReadByte();
			circle = rdr.ReadInt32();
			
			System.Text.Encoding ascii = System.Text.Encoding.ASCII;
			
			char[] chrs = {'N'};
			byte[] scode = new byte[1];
			scode[0] = rdr.ReadByte();
			
			// ASCII decoding turns a byte above 127 into '?' rather than throwing; if decoding
			// does throw, cont keeps its previous value.
			try
			{
				chrs = ascii.GetChars(scode);
				cont = chrs[0];
			}
			catch {}
			
			MCDtools.CharToString(rdr,3);
			
			
			// 8+8+8+21+3+4+1+3 = 56 bytes.
			return 56; // Record Length should be 56
			
		}
		
		public int Save(BinaryWriter wtr)
		{
			wtr.Write(east);
			wtr.Write(north);
			wtr.Write((double)height);
			MCDtools.StoreString(wtr,21,code);
			MCDtools.StoreString(wtr,3,"");
			wtr.Write(circle);
			wtr.Write(cont);
			MCDtools.StoreString(wtr,3,"");
			return 56; // Record Length should be 56
		}
		
	}
	
	public partial class MClinesym
	{
		private double _ef;
		public virtual double ef
		{
		    get { return _ef; }
            set { _ef = value; }
		}
		
		private double _nf;
		public virtual double nf
		{
		    get { return _nf; }
            set { _nf = value; }
		}
		
		private double _et;
		public virtual double et
		{
			get { return _et; }
            set { _et = value; }
		}
		
		private double _nt;
		public virtual double nt
		{
			get { return _nt; }
            set { _nt = value; }
		}
		
		
		public int Load(BinaryReader rdr)
		{
            // With the default factor of 1000.0, a stored 0.25 loads as 250.0. Save divides by the
            // same field, so values round-trip only if the factor is unchanged between load and
            // save.
            ef = rdr.ReadDouble() * File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT;
			nf = rdr.ReadDouble() * File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT;
			et = rdr.ReadDouble() * File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT;
			nt = rdr.ReadDouble() * File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT;
            return 32;
		}		
		
		
		public int Save(BinaryWriter wtr)
		{
			wtr.Write( ef /File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT);
			wtr.Write( nf /File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT);
			wtr.Write( et /File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT);
			wtr.Write( nt /File_MCD.MC_Constants.MCD_MILLIMETRE_CONVERT);
			
			return 32;
		}
		
	}
}
