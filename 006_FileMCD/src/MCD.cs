using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

using JaltaRa;
using Base;
using Base.Messages;

using CommonSettings;
using CommonSettings.Files;

using File_MCD.LX;
using File_MCD.ASCII;

using ResourcesBase;



namespace File_MCD
    {
    /// <summary>
    /// The MCD Manager Collection Design File Class
    /// </summary>
    public class MCD : MCD_Data
        {
        /// <summary>
        /// Set to true, with RecoveryStep reset to 0, when the user answers Yes to the prompt in
        /// StopOnFileWarning; nothing in this class clears it again.
        /// </summary>
        public bool RecoverFile;
        public int RecoveryStep;

        /// <summary>
        /// Byte length of one point record (point number plus body), worked out by the first
        /// ReadSinglePoint call while it is still zero; ReversePoint subtracts it from sea.pos to
        /// step back exactly one record.
        /// </summary>
        public int PointSize;
        /// <summary>
        /// Recomputed at the start of every OpenWorker call: true when the settings have IsDgs set
        /// and IsDGSValronia clear.
        /// </summary>
        private bool lastOpenClientDGS;


        /// <summary>
        /// Set while a file without a file ID (made before version 5.0) is being opened.
        /// </summary>
        public bool NewToV50;

        /// <summary>
        /// False both when SurfaceData is null and when it holds no surfaces, so the fresh empty
        /// MCSurfaces made by Clear or ReadAllTriangles counts as no surface data.
        /// </summary>
        public bool IsSurfaceDataAvailable
            {
            get
                {
                return SurfaceData != null && SurfaceData.SurfacesData.Count > 0;
                }
            }

        /// <summary>
        /// SurfaceMng exists only after CreateManagers; Initial with createManagers false and
        /// FinalAndClear both leave it null, so triangle read, save and clear code tests this
        /// first.
        /// </summary>
        public bool IsSurfaceManagerValid
            {
            get 
                { 
                return SurfaceMng != null; 
                }
            }
        /// <summary>
        /// DXF File of the opened Data File
        /// </summary>
        public DxfReader DXFData;

        /// <summary>
        /// AS5 File of the opened Data File
        /// </summary>
        public AS5Reader AS5Data;

        /// <summary>
        /// LX File of the opened Data File
        /// </summary>
        public LX.LandXML lxData;


        /// <summary>
        /// The layers by ID, undone and redone with the job as the point list is. Hides MCD_Data's
        /// ArrayList of the same name, which only the Utility program's reader and writer fill.
        /// </summary>
        public new ControlBase.CaldeLin.UndoRedoDictionary<long, MClayer> MClayerlist;

        /// <summary>
        /// Job-level triangle store: SaveTriangles writes its edge and vertex list,
        /// ReadAllTriangles fills it, and queries without a surface name are sent to it.
        /// </summary>
        public SurfaceManager SurfaceMng;
        /// <summary>
        /// Holds triangle points added through AddMergedTrianglePointHeight; the triangle
        /// coordinate lookups consult it before or after the point table, depending on the
        /// overload.
        /// </summary>
        public TriangleDataManager MergedTriangleMng;
        /// <summary>
        /// Non-null only while FindNearestTriangle runs (and cleared by ClearMergeOrTempTriangles);
        /// while set, the triangle coordinate lookups and FindTrianglePoint also search the current
        /// surface's own points.
        /// </summary>
        public TriangleDataManager CurrentSurfaceTriangleMng;

        //Settings used in this class
        public string fileName = "";
        /// <summary>
        /// Filled by FileError with the error code and stream position of the last failed open or
        /// save.
        /// </summary>
        public string LastErrorMessage = "";
        /// <summary>
        /// Filled by StopOnFileWarning with the full prompt text when the user cancels.
        /// </summary>
        public string LastErrorWarning = "";




        /// <summary>
        /// SQL Constructor
        /// </summary>
        /// <param name="set">The Default Settings</param>
        /// <param name="createManagers">Reset all the managers</param>
        public MCD( CurrentSettings set, bool createManagers, bool isUndoRedo ) : base( isUndoRedo )
            {
            // Built before Initial runs so that any later Clear has a dictionary to empty, and in
            // the same undo/redo mode as the rest of the job.
            MClayerlist = new ControlBase.CaldeLin.UndoRedoDictionary<long, MClayer>( isUndoRedo );
            // Takes the settings' counter and then increments it, so jobs built from the same
            // settings get distinct numbers; a counter of 4 gives this job 4 and leaves 5 for the
            // next one.
            OpenId = set.DgsOpenId++;
            Initial( set, createManagers );
            }

        /// <summary>
        /// File Constructor
        /// </summary>
        /// <param name="e">The Serialization Event Args</param>
        /// <param name="set">The Default Settings</param>
        /// <param name="useDJV">Should open process be called now (read the file into memory)</param>
        public MCD( SerializationEventArgs e, CurrentSettings set, bool useDJV = false ) : base( e.IsUndoRedo )
            {
            MClayerlist = new ControlBase.CaldeLin.UndoRedoDictionary<long, MClayer>( e.IsUndoRedo );
            OpenId = set.DgsOpenId++;
            // Must come before OpenWorker, which reads fileName and fs and uses sea for the read
            // position.
            SetMergeFile( e );

            // Outside DGS, or in undo/redo mode, the managers are created and Reset builds a fresh
            // header and ID counters; a DGS job only keeps the settings here, so SurfaceMng and
            // MergedTriangleMng stay null until CreateManagers is called (SaveTriangles does this
            // on demand).
            if( !set.IsDgs || IsUndoRedo )
                {
                Initial( set, true );
                Reset();
                }
            else
                {
                PgmSet = set;
                }

            // With useDJV the file is copied into memory at once; otherwise the caller opens it
            // later through Open.
            if( useDJV )
            {
                OpenWorker();
            }
            }

        /// <summary>
        /// Used to Initialise the Local Managers
        /// </summary>
        /// <param name="set">The Default Settings Class</param>
        /// <param name="createManagers">Are the managers to be created</param>
        public void Initial( CurrentSettings set, bool createManagers )
            {
            // The old manager references are dropped without Dispose; FinalAndClear is the path
            // that disposes them.
            PgmSet = set;

            CurrentSurfaceTriangleMng = null;
            
            SurfaceMng = null;
            MergedTriangleMng = null;

            // With createManagers false the managers stay null and IsSurfaceManagerValid reports
            // false until CreateManagers runs.
            if( createManagers )
                {
                CreateManagers( set );
                }
            }


        /// <summary>
        /// Used to Create the Local Managers
        /// </summary>
        /// <param name="set">The Default Settings</param>
        public void CreateManagers( CurrentSettings set )
            {
            // The surface manager receives this job as well as the settings, so it can reach the
            // job's data.
            SurfaceMng = new SurfaceManager( set, this );
            MergedTriangleMng = new TriangleDataManager();
            }


        /// <summary>
        /// Finalise and Initialise the Class
        /// <br></br>
        /// </summary>
        public void FinalAndClear()
            {
            // Order: Clear empties the collections, Final releases the import readers and the base
            // resources, then both managers are disposed and nulled so IsSurfaceManagerValid reads
            // false afterwards.
            Clear();
            Final();

            CurrentSurfaceTriangleMng = null;

            // Each manager is disposed only if present, so FinalAndClear can be called again on an
            // already finalised job.
            if( SurfaceMng != null )
                {
                SurfaceMng.Dispose();
                }

            SurfaceMng = null;

            if( MergedTriangleMng != null )
                {
                MergedTriangleMng.Dispose();
                }

            MergedTriangleMng = null;
            }


        /// <summary>
        /// Finalise the class and release resources
        /// </summary>
        public override void Final()
            {
            // Each reader is finalised and then nulled, so the DXF/AS5 branches in the import
            // methods are skipped for this job afterwards.
            if( DXFData != null )
                {
                DXFData.Final();
                }

            DXFData = null;


            if( AS5Data != null )
                {
                AS5Data.Final();
                }

            AS5Data = null;

            if( lxData != null )
                {
                lxData.Final();
                }

            lxData = null;

            // The base class releases its own resources last, after the readers that were built on
            // this job's data.
            base.Final();
            }


        /// <summary>
        /// Sets the file stream, filename and the main serlialization event args 
        /// </summary>
        /// <param name="e">Event Args for Serialisation</param>
        public void SetMergeFile( SerializationEventArgs e )
            {
            // sea is also read by OpenWorker for its Formatter and by every Read and Write method
            // for the running position, so it is set on both open and save.
            sea = e; //needed only for save

            fileName = e.FileName;

            // fs is replaced only when the serialization stream is a FileStream; with any other
            // stream type fs keeps its previous value, and OpenWorker returns -1 when fs is null.
            if( e.SerializationStream is FileStream )
                {
                fs = (FileStream)e.SerializationStream;
                }
            }


        /// <summary>
        /// Creates an initial data set
        /// </summary>
        public void Reset()
            {
            // A new header replaces the old one before the collections are emptied.
            MChead = new MCheader();
            
            Clear();

            // The entity and layer ID counters restart from their first values only outside DGS; a
            // DGS job keeps its counters running.
            if( !PgmSet.IsDgs )
                {
                LastId = _firstId;
                LastLayerId = _firstLayerId;
                }
            }


        /// <summary>
        /// Empties the points, layers, symbols, line styles and surfaces.
        /// </summary>
        public void Clear()
            {
            // Empties the collections in place and replaces SurfaceData with a new, empty
            // MCSurfaces rather than null, so code that reads SurfaceData.SurfacesData keeps
            // working.
            MCpointlist.Clear();
            MClayerlist.Clear();
            MCsymbollist.Clear();
            MClinestylelist.Clear();
            SurfaceData = new MCSurfaces();
            currentPoint = null;
            layer = null;
            symbol = null;
            highpoint = 0;
            // highpoint 0 and lowpoint uint.MaxValue make the first point read by ReadSinglePoint
            // set both; a first point numbered 57 leaves both at 57.
            lowpoint = uint.MaxValue;
            }


        /// <summary>
        /// Takes over the entities of another job: header, points, layers, symbols, line styles
        /// and surfaces (the objects themselves are shared, not copied).
        /// </summary>
        public void CopyEntities( MCD_Data datain )
            {
            // Clears first so the taken entities do not mix with what this job held before.
            Clear();

            // The header alone is copied through its copy constructor; everything taken below is
            // shared with the source job.
            MChead = new MCheader( datain.MChead );

            foreach( KeyValuePair<uint, MCfilept> pt in datain.MCpointlist )
                {
                // A keyed Add rejects a duplicate key; after the Clear above the only keys present
                // are the source's own, which are unique within its point list.
                MCpointlist.Add( pt.Key, pt.Value );
                }

            // Layers are taken only when the source is an MCD, since only that type carries the
            // layer dictionary; a plain MCD_Data source leaves this job with no layers.
            MCD data = datain as MCD;

            if( data != null )
                {
                foreach( KeyValuePair<long, MClayer> lay in data.MClayerlist )
                    {
                    MClayerlist.Add( lay.Key, lay.Value );
                    }
                }

            // Symbols and line styles keep their list order, so 1-based indexes held in points and
            // layers stay valid.
            MCsymbollist.AddRange( datain.MCsymbollist );
            MClinestylelist.AddRange( datain.MClinestylelist );

            // Without source surface data this job keeps the empty MCSurfaces made by Clear.
            if( datain.SurfaceData != null )
                {
                SurfaceData = datain.SurfaceData;
                }

            // The counters and point-number range are copied so new IDs continue after the
            // source's.
            LastId = datain.LastId;
            LastLayerId = datain.LastLayerId;
            highpoint = datain.highpoint;
            lowpoint = datain.lowpoint;
            }


        /// <summary>
        /// Resets the Data ID Numbers for Layers, Lines, Arcs, Texts and Points
        /// </summary>
        public void ResetIDs()
            {
            // Walks every layer to raise LastLayerId to the highest layer ID and LastId to the
            // highest ID among its points, lines, arcs and texts; both counters only grow here,
            // and all four entity kinds share the one LastId counter.
            foreach( MClayer layer in MClayerlist.Values )
                {
                if( layer.ID > LastLayerId )
                    {
                    LastLayerId = layer.ID;
                    }

                // Point, line, arc and text IDs are compared against the same LastId, so an ID of
                // 900 on a text and 50 on a point leaves LastId at least 900.
                foreach( MCpoint point in layer.points )
                    {
                    if( point.ID > LastId )
                        {
                        LastId = point.ID;

                        }
                    }

                foreach( MCline line in layer.lines )
                    {
                    if( line.ID > LastId )
                        {
                        LastId = line.ID;
                        }
                    }


                foreach( MCarc arc in layer.arcs )
                    {
                    if( arc.ID > LastId )
                        {
                        LastId = arc.ID;
                        }
                    }


                foreach( MCtext text in layer.texts )
                    {
                    if( text.ID > LastId )
                        {
                        LastId = text.ID;
                        }
                    }
                }

            // NextId and NextLayerId are each called once after the scan, and their results are
            // not used.
            NextId();
            NextLayerId();
            }


        /// <summary>
        /// Reset the Job Log
        /// </summary>
        public void ResetJobLog()
            {
            // An existing log is cleared in place, so the same object stays referenced; a new one
            // is made only when none exists.
            if( MCjob != null )
                {
                MCjob.Clear();
                }
            else
                {
                MCjob = new MCjobdata();
                }
            }


        /// <summary>
        /// Prepares the streams used for saving
        /// </summary>
        /// <param name="ein">Event Args for Serialisation</param>
        /// <returns>Error Code</returns>
        public int PrepareFileStream( SerializationEventArgs ein )
            {
            // Points sea and fs at the file being saved before any writer is made on them.
            SetMergeFile( ein );

            // The code becomes 201 once inside the try, and 201 is returned whether or not the
            // writers were created, since the catch leaves the code as it is.
            int errorCode = 200;

            try
                {
                errorCode++;

                mem = new MemoryStream( 1024 );

                // With no formatter the job is written as text straight onto the file (memtwtr);
                // with one, binary records go to the memory buffer (memwtr) and reach the file
                // only in SaveFinal.
                if( sea.Formatter == null )
                    {
                    memtwtr = new StreamWriter( fs );
                    }
                else
                    {
                    memwtr = new BinaryWriter( mem );
                    }
                }
            catch( Exception )
                {
                }

            return errorCode;
            }

        public int SaveFinal()
            {
            // 300 becomes 301 inside the try; any exception turns it into -301, which FileError
            // reports as a save error.
            int errorCode = 300;

            try
                {
                errorCode++;

                if( memwtr != null )
                    {
                    // Closing this writer at the end also closes fs; the later fs.Close on an
                    // already closed FileStream has no further effect.
                    BinaryWriter potmerge = new BinaryWriter( fs );

                    int length = (int)mem.Length;

                    const int BLOCK_LENGTH = 512;

                    byte[] newBlock = new byte[BLOCK_LENGTH];

                    // The buffer is copied in whole 512-byte blocks and then one shorter block:
                    // 1300 bytes gives 2 blocks and a remainder of 276.
                    int blocks = length / BLOCK_LENGTH;
                    int blockLeft = length - ( blocks * BLOCK_LENGTH );

                    int cnt = 0;

                    // The writers left the buffer positioned at its end, so it is rewound before
                    // copying.
                    mem.Position = 0;

                    for( int k = 0; k < blocks; k++ )
                        {
                        mem.Read( newBlock, 0, BLOCK_LENGTH );
                        potmerge.Write( newBlock );

                        cnt += BLOCK_LENGTH;
                        }

                    if( blockLeft > 0 )
                        {
                        // The remainder gets an array of its exact length because
                        // BinaryWriter.Write(byte[]) writes the whole array; reusing the 512-byte
                        // block would append stale bytes.
                        newBlock = new byte[blockLeft];

                        mem.Read( newBlock, 0, blockLeft );
                        potmerge.Write( newBlock );

                        cnt += blockLeft;
                        }

                    potmerge.Close();
                    }

                // Closing memwtr also closes the memory buffer it wraps.
                if( memwtr != null )
                    {
                    memwtr.Close();
                    }

                if( memtwtr != null )
                    {
                    memtwtr.Close();
                    }


                // Closing fs finishes the save for the text writer path too, where memtwtr wrote
                // straight onto the file.
                fs.Close();
                }
            catch( Exception )
                {
                // A negative code marks a writing error for FileError.
                errorCode = -errorCode;

                try
                    {
                    fs.Close();
                    }
                catch( Exception )
                    {
                    }
                }

            // Final runs after every save, whether it succeeded or not, releasing the readers and
            // base resources.
            Final();

            return errorCode;
            }

        public void SavePointsAndSymbols( SortedList skipPoints )
            {
            // An empty skip list takes a path without lookups; points are written in the point
            // list's key order either way.
            if( skipPoints.Count == 0 )
                {
                foreach( uint pt in MCpointlist.Keys )
                    {
                    WritePoint( pt, MCpointlist[pt] );
                    }
                }
            else
                {
                // Only points absent from skipPoints are written; the count in the header
                // (WriteHead) must be reduced by the same number for the reader's loop to match.
                foreach( uint pt in MCpointlist.Keys )
                    {
                    if( !skipPoints.ContainsKey( pt ) )
                        {
                        WritePoint( pt, MCpointlist[pt] );
                        }
                    }
                }

            //save our symbols 
            SaveSymbols( MCsymbollist );
            // Symbols then line styles: ReadAllSymbols reads the 's' block before the 'l' block,
            // so this order must not change.
            SaveSymbols( MClinestylelist );

            }

        public void SaveSymbols( ArrayList symbolList )
            {
            // First counts the valid symbols so the header count equals the number of records the
            // second loop writes; with 5 symbols of which 2 are invalid, the header says 3 and
            // three records follow.
            int symbolCount = 0;

            for( int i = 0; i < symbolList.Count; i++ )
                {
                if( ( (MCsymbol)symbolList[i] ).IsValid() )
                    {
                    symbolCount++;
                    }
                }

            // Both values are 16-bit; ReadSymbols reads the count with ReadUInt16 and reads and
            // discards the second value.
            memwtr.Write( ((ushort)symbolCount) );
            memwtr.Write( ((ushort)0) ); //future when combined with line styles
            // 4 bytes for the two 16-bit values, keeping sea.pos equal to the writer position that
            // WriteSymbol checks.
            sea.pos += 4;

            for( int i = 0; i < symbolList.Count; i++ )
                {
                MCsymbol csym = (MCsymbol)symbolList[i];

                if( csym.IsValid() )
                    {
                    WriteSymbol( csym );
                    }
                }
            }

        public void SaveTriangles( CurrentSettings pgmset )
            {
            // Managers are made on demand because a DGS job opened from a file may not have them
            // yet.
            if( !IsSurfaceManagerValid )
                {
                CreateManagers( pgmset );
                }

            // Triangles go to the text writer, which exists only when PrepareFileStream found no
            // formatter; ReadAllTriangles reads them back through the text reader.
            SurfaceMng.SaveEdgeVertexList( memtwtr );

            //Save the Surfaces External to the MCD For easy reading of data later
            SurfaceData.UpdateExternalSurfaces( this, pgmset );

            // The surface XML is written as one line after the edge list; on reading,
            // VertexEdge.Load gathers it into triData for MCSurfaces.GetTextXML.
            memtwtr.WriteLine( SurfaceData.GetXMLData() );
            }


        public ArrayList GetSurfaces()
            {
            // Returns null rather than an empty list when the job has no surfaces.
            if( SurfaceData.SurfacesData.Count == 0 )
                {
                return null;
                }

            ArrayList surfaces = new ArrayList();

            foreach( MCSurface org in SurfaceData.SurfacesData )
                {
                //create a another instance for the surface list
                MCSurface cur = new MCSurface();

                // The list holds new MCSurface objects filled by CopyTo, not the job's own
                // instances.
                org.CopyTo( cur );

                surfaces.Add( cur );
                }


            return surfaces;
            }


        public void SetSurface( MCSurface data )
            {
            SurfaceData.SetSurface( data );
            }


        public bool HasSurface( string name )
            {
            return SurfaceData.HasSurface( name );
            }


        public int WriteHead( int skipPoints )
            {
            int error = 0;

            // Header layout: release, fileID, 20-byte current layer name, one zero byte, point
            // count, then the header block; ReadMcdHead reads the same fields in the same order.
            UInt32 filesize = filesizepoints;

            try
                {
                // The 4 added below covers release and fileID together, which ReadMcdHead reads
                // back as two 16-bit values.
                memwtr.Write( release );

                memwtr.Write( fileID );

                sea.pos += 4;

                // StoreString returns the byte count it wrote for the 20-byte field, which the
                // reader takes back with CharToString(memr, 20).
                sea.pos += MCDtools.StoreString( memwtr, 20, currentlayer );

                // This byte is read back as VersionInternal.
                memwtr.Write( (byte)0 );
                sea.pos += 1;

                // The stored count excludes skipped points so the reader's loop runs once per
                // written record: 1000 points with skipPoints 12 stores 988.
                memwtr.Write(
                    (UInt32)( filesize - skipPoints ) );
                sea.pos += 4;

                // The header block reports its own byte count, keeping sea.pos in step.
                sea.pos += MChead.Save( memwtr );
                }
            finally
                {
                // In finally, so the position check also runs after an exception; a mismatch
                // throws and replaces any earlier exception.
                if( sea.pos != memwtr.BaseStream.Position )
                    {
                    throw new Exception(
                        string.Format(
                            " HEADER: Write File Length Error: {0}, {1} ",
                            sea.pos,
                            memwtr.BaseStream.Position ) );
                    }
                }


            return error;
            }

        public int WritePoint( uint ptno, MCfilept point )
            {
            int error = 0;

            try
                {
                // Each point record is its 32-bit number followed by the point body, the layout
                // ReadSinglePoint reads for releases after the first.
                memwtr.Write( ptno );

                sea.pos += 4;

                sea.pos += point.Save( memwtr );
                }
            finally
                {
                // Any gap between the counted and the real position throws, naming the point
                // section.
                if( sea.pos != memwtr.BaseStream.Position )
                    {
                    throw new Exception(
                        string.Format(
                            " POINTS: Write File Length Error: {0}, {1} ",
                            sea.pos,
                            memwtr.BaseStream.Position ) );
                    }
                }

            return error;
            }

        public int WriteSymbol( MCsymbol sym )
            {
            int error = 0;

            try
                {
                // Symbol header, then all its lines, then all its arcs; ReadAllSymbols reads them
                // back in this order after one ReadSymbols('d').
                sea.pos += sym.Save( memwtr );

                for( int i = 0; i < sym.lines.Count; i++ )
                    {
                    MClinesym line = sym.lines[i];

                    sea.pos += line.Save( memwtr );
                    }

                for( int i = 0; i < sym.arcs.Count; i++ )
                    {
                    MCarcsym arc = sym.arcs[i];

                    sea.pos += arc.Save( memwtr );
                    }
                }

            finally
                {
                // A mismatch throws, naming the symbol section.
                if( sea.pos != memwtr.BaseStream.Position )
                    {
                    throw new Exception(
                        string.Format(
                            " SYMBOL: Write File Length Error: {0}, {1} ",
                            sea.pos,
                            memwtr.BaseStream.Position ) );
                    }
                }

            return error;
            }

        public int WriteLayer(
          MClayer lay,
          int parentType,
          int childType,
          string imageKey )
            {
            int error = 0;

            // Texts longer than 60 characters are written as several chained records; the first
            // loop only counts how many text records will be written, so lay.Save can store that
            // count before the entities.
            const int MAX_STRLEN_VALRONIA = 60;
            // Room left for text in one piece when imageKey is put in front of it: with a key of 4
            // characters each piece holds 56 characters of text.
            int strsizeValronia = MAX_STRLEN_VALRONIA - imageKey.Length;
            int strsize = 0;
            int mod = 0;
            int temp = 0;

            int newListCount = 0;


            //Add headers at the begining of each String with length over 60
            for( int i = 0; i < lay.texts.Count; i++ )
                {
                MCtext txt = lay.texts[i];

                // Deleted and empty texts are neither counted nor written.
                if( !txt.deleted && !string.IsNullOrEmpty( txt.str ) )
                    
                    {
                    //the minimum size of string with header has to be > 60 bytes
                    //to qualify for adding the header

                    strsize = txt.str.Length;

                    // Texts of 60 characters or fewer always count as one record, even when they
                    // contain imageKey.
                    if( strsize <= MAX_STRLEN_VALRONIA )
                        {
                        newListCount++;

                        continue;
                        }


                    //only check for image if length is > Strsize Valronias, otherwise let the user see it.
                    if( txt.str.Contains( imageKey ) )
                        {
                        strsize -= imageKey.Length;

                        mod = strsize / strsizeValronia;
                        temp = strsize - ( mod * strsizeValronia );

                        if( temp > 0 )
                            {
                            mod++;
                            }
                        }
                    else
                        {
                        // Without the key, pieces are 60 characters: a 130-character text gives
                        // 130 / 60 = 2 remainder 10, so 3 pieces.
                        mod = strsize / MAX_STRLEN_VALRONIA;
                        temp = strsize - ( mod * MAX_STRLEN_VALRONIA );

                        if( temp > 0 )
                            {
                            mod++;
                            }
                        }

                    // Adds the number of pieces, a rounded-up division, to the running record
                    // count.
                    newListCount += mod;
                    }
                }
            //end add header


            try
                {
                int chain = 0;

                // The layer header carries newListCount as its text count, so the reader loads
                // exactly the records written below.
                sea.pos += lay.Save( memwtr, newListCount );

                if( sea.pos != memwtr.BaseStream.Position )
                    {
                    error = 0;
                    }


                // Chain numbers for split texts start after the layer's NextChain; the chain++
                // before the first split text means it gets NextChain + 2.
                chain = lay.NextChain + 1;


                // Points, lines and arcs are written in that order, the order ReadLayerData reads
                // them.
                for( int i = 0; i < lay.points.Count; i++ )
                    {
                    MCpoint point = lay.points[i];

                    sea.pos += point.Save( memwtr );

                    if( sea.pos != memwtr.BaseStream.Position )
                        {
                        error = 0;
                        }
                    }


                for( int i = 0; i < lay.lines.Count; i++ )
                    {
                    MCline line = lay.lines[i];

                    sea.pos += line.Save( memwtr );

                    if( sea.pos != memwtr.BaseStream.Position )
                        {
                        error = 0;
                        }
                    }


                for( int i = 0; i < lay.arcs.Count; i++ )
                    {
                    MCarc arc = lay.arcs[i];

                    sea.pos += arc.Save( memwtr );

                    if( sea.pos != memwtr.BaseStream.Position )
                        {
                        error = 0;
                        }
                    }


                //start add header
                for( int i = 0; i < lay.texts.Count; i++ )
                    {
                    MCtext txt = lay.texts[i];

                    // Same filter and piece count as the counting loop above, so the records
                    // written here match newListCount.
                    if( !txt.deleted && !string.IsNullOrEmpty( txt.str ) )
                        
                        {
                        double rot = txt.rot; //don't rotate the parent text
                        const double rotInc = 0.0001;
                        int strtIx = 0;
                        int sLen = MAX_STRLEN_VALRONIA;

                        strsize = txt.str.Length;

                        //only check for image if length is > Strsize Valronias, otherwise let the user see it.
                        bool imgKeyPresent = txt.str.Contains( imageKey );

                        // With the key, cutting starts after the first imageKey.Length characters
                        // and each piece has sLen characters; the key is put back in front of
                        // every piece below.
                        if( imgKeyPresent )
                            {
                            sLen -= imageKey.Length;
                            strtIx = imageKey.Length;
                            
                            // Same rounded-up division as in the counting loop, worked out here
                            // again for the cutting.
                            mod = ( strsize - imageKey.Length ) / strsizeValronia;
                            temp = ( strsize - imageKey.Length ) - ( mod * strsizeValronia );

                            if( temp > 0 )
                                {
                                mod++;
                                }
                            }
                        else
                            {
                            mod = strsize / MAX_STRLEN_VALRONIA;
                            temp = strsize - ( mod * MAX_STRLEN_VALRONIA );

                            if( temp > 0 )
                                {
                                mod++;
                                }
                            }


                        // One piece: the text is written unchanged with its own settings.
                        if( mod == 1 )
                            {
                            //no header needed
                            sea.pos += txt.Save( memwtr );

                            if( sea.pos != memwtr.BaseStream.Position )
                                {
                                error = 0;
                                }
                            }
                        else
                            {
                            // Every piece of this text shares one new chain number, which is how
                            // they stay linked.
                            chain++;

                            string newStr = "";

                            for( int j = 0; j < mod; j++ )
                                {
                                // Full pieces while the end lies beyond the text; the last piece
                                // takes the rest. With key length 4 and 150 characters: 4..59,
                                // 60..115, then 116..149 (34 characters), each with the key
                                // prefixed.
                                if( strtIx + sLen < strsize )
                                    {
                                    newStr = txt.str.Substring( strtIx, sLen );
                                    }
                                else
                                    {
                                    newStr = txt.str.Substring( strtIx );
                                    }

                                // Moves the start to the next piece.
                                strtIx += sLen;

                                int newTypes = txt.texttype;

                                // Clears the parent and child bits only when all of each flag's
                                // bits are set, then sets the right one below: with parentType 16
                                // and texttype 19 the XOR gives 3, and the first piece is stored
                                // as 19.
                                if( ( newTypes & parentType ) == parentType )
                                    {
                                    newTypes ^= parentType;
                                    }

                                if( ( newTypes & childType ) == childType )
                                    {
                                    newTypes ^= childType;
                                    }

                                // The first piece keeps the text's rotation and is flagged as
                                // parent; later pieces are flagged as child.
                                if( j == 0 )
                                    {
                                    if( imgKeyPresent )
                                        {
                                        newStr = imageKey + newStr;
                                        }

                                    rot = txt.rot;
                                    newTypes |= parentType;
                                    }
                                else
                                    {
                                    if( imgKeyPresent )
                                        {
                                        newStr = imageKey + newStr;
                                        }

                                    // Each later piece turns 0.0001 more than the one before: rot,
                                    // rot + 0.0001, rot + 0.0002, so the pieces are not stored
                                    // with identical rotation.
                                    rot += rotInc;
                                    newTypes |= childType;
                                    }


                                // Each piece is written with its own string, rotation, type flags
                                // and the shared chain number.
                                sea.pos += txt.Save( memwtr, newStr, rot, newTypes, chain );

                                if( sea.pos != memwtr.BaseStream.Position )
                                    {
                                    error = 0;
                                    }

                                }

                            }
                        //end add header
                        }
                    }
                }

            finally
                {
                // The final position check throws, naming the layer section, when the counted and
                // real positions differ.
                if( sea.pos != memwtr.BaseStream.Position )
                    {
                    throw new Exception(
                        string.Format(
                            " LAYER: Write File Length Error: {0}, {1} ",
                            sea.pos,
                            memwtr.BaseStream.Position ) );
                    }
                }

            return error;
            }


        public int Open( SerializationEventArgs e )
            {
            // Sets the stream and file name, then copies the file into memory through OpenWorker.
            SetMergeFile( e );

            return OpenWorker();
            }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="ascii">AsciiManager Class with file data</param>
        public void Open( AsciiManager ascii )
            {
            }

        /// <summary>
        /// Stores the LandXML data for this job; Final finalises and drops it.
        /// </summary>
        public void SetLXData( LandXML lx )
            {
            lxData = lx;
            }

        /// <summary>
        /// Do the Opening Task:
        /// Load the appropriate stream for reading binary or text
        /// </summary>
        /// <returns>Error or ok</returns>
        private int OpenWorker()
            {
            // Recorded at the start of each open, from the settings in force now.
            lastOpenClientDGS = PgmSet.IsDgs && !PgmSet.IsDGSValronia;

            // The running read position starts at zero because the whole file is about to be
            // copied into a fresh buffer.
            sea.pos = 0;

            // The reader is chosen by whether the name contains ".dxf" or ".as5" anywhere,
            // ignoring case, so "site.dxf.bak" still gets a DxfReader; with neither, no import
            // reader is made.
            if( !string.IsNullOrEmpty( this.fileName ) )
                {
                if( this.fileName.ToLower().Contains( ".dxf" ) )
                    {
                    DXFData = new DxfReader( PgmSet, PgmSet.IsDgs, PgmSet.IsDGSValronia );
                    }
                else if( this.fileName.ToLower().Contains( ".as5" ) )
                    {
                    AS5Data = new AS5Reader( PgmSet );
                    }
                }

            // -1 when SetMergeFile saw no FileStream to read.
            if( fs == null )
                {
                return -1;
                }

            // 100 becomes 101 inside the try, and 101 is also returned after a caught exception,
            // which is only reported through CStools.UnhandledException.
            int errorCode = 100;

            try
                {
                errorCode++;

                // The using block closes the reader and with it fs, so after opening the file data
                // lives only in mem.
                using( BinaryReader potmerge = new BinaryReader( fs ) )
                    {
                    // The buffer is sized to the file length up front, so writing into it does not
                    // need to grow it.
                    int length = (int)fs.Length;

                    mem = new MemoryStream( length );

                    const int BLOCK_LENGTH = 512;

                    byte[] newBlock;

                    // Same block split as in SaveFinal: a 1300-byte file is read as 2 blocks of
                    // 512 and one of 276.
                    int blocks = length / BLOCK_LENGTH;
                    int bytesLeft = 0;

                    bytesLeft = length - ( blocks * BLOCK_LENGTH );


                    potmerge.BaseStream.Position = 0;

                    for( int k = 0; k < blocks; k++ )
                        {
                        newBlock = potmerge.ReadBytes( BLOCK_LENGTH );

                        mem.Write( newBlock, 0, BLOCK_LENGTH );
                        }


                    if( bytesLeft > 0 )
                        {
                        newBlock = potmerge.ReadBytes( bytesLeft );

                        // Writes newBlock.Length bytes, the count ReadBytes actually returned,
                        // which is smaller if the file ends early.
                        mem.Write( newBlock, 0, newBlock.Length );
                        }


                    potmerge.Close();
                    
                    // Rewound so the first read starts at the release number.
                    mem.Seek( 0, SeekOrigin.Begin );

                    // Text reader without a formatter, binary reader with one, matching the writer
                    // chosen on save; GetDXFHead, GetAS5Head and the binary Read methods use memr,
                    // so they rely on the binary branch.
                    if( sea.Formatter == null )
                        {
                        memtr = new StreamReader( mem );
                        }
                    else
                        {
                        memr = new BinaryReader( mem );
                        }         
                    }
                }
            catch( Exception e )
                {
                CStools.UnhandledException( "Mcd-OpenWorker: " + e.Message );
                }

            return errorCode;
            }

        public int GetAS5Head()
            {
            // Rewinds the shared buffer, since earlier reads may have moved it, and hands the
            // binary reader to the AS5 parser; any exception makes the result 1.
            mem.Position = 0; //reset at begining of file

            int error = 0;

            try
                {
                AS5Data.ReadFromFile( fileName, memr );
                }
            catch
                {
                error++;
                }


            return error;
            }


        public int GetDXFHead()
            {
            // Rewinds the buffer, parses the DXF through the binary reader, and checks the version
            // the parser found.
            mem.Position = 0; //reset at begining of file

            string defVersion = "AC1009";

            int error = 0;

            try
                {
                DXFData.ReadFromFile( fileName, memr );

                // AC1009 - AutoCAD Release 9
                // AC1012 - AutoCAD Release 11/12, LT Release 1/2
                // AC1014 - AutoCAD Release 14, LT 98/LT97

                if( DXFData.Version == "AC1009" ||
                    DXFData.Version == "AC1012" ||
                    DXFData.Version == "AC1014" ||
                    DXFData.Version == "AC1015" )
                    {
                    // For the recognised versions the drawing's own current layer becomes this
                    // job's current layer.
                    currentlayer = DXFData.CurrentLayer;
                    }
                else
                    {
                    // Any other version is relabelled AC1009 and the current layer falls back to
                    // "0".
                    DXFData.Version = defVersion;
                    this.currentlayer = "0";
                    }

                // Runs for every version, after the version has been settled.
                DXFData.SetDistanceUnit();
                }
            catch
                {
                error++;
                }


            return error;
            }


        public ArrayList GetAsciiData( 
            UnitManager unitManager, 
            AsciiManager ascii )
            {
            // Builds one Observation per ASCII record until EOF, with coordinates converted to
            // internal units and the point number parsed from the name.
            ArrayList observations = new ArrayList();


            ascii.Start();  // set the read file pointer to the start of the data

            while (!ascii.EOF())
                {
                JaltaRa.DataRecorder.Observation tdob = new JaltaRa.DataRecorder.Observation();
                observations.Add(tdob);

                tdob.purpose = "Ascii";

                //Converting Ascii Data Units to metric uint
                tdob.eastGPS = PgmSet.ConvertDistanceFromUser(ascii.GetEast(),
                    unitManager.unitsLinear);
                // Easting and northing use the linear units, the height uses the height units,
                // both as set in unitManager.
                tdob.northGPS =	PgmSet.ConvertDistanceFromUser(ascii.GetNorth(),
                    unitManager.unitsLinear);
                tdob.heightGPS = (float)PgmSet.ConvertDistanceFromUser(ascii.GetHeight(),
                    unitManager.unitsHeight);

                
                // The point name is kept as text; a numeric copy goes into ptno below.
                tdob.targetPointName = ascii.GetPointNo();

                tdob.targetPointCode = ascii.GetCode();
                tdob.targetLayer = ascii.GetLayer();

                // Records whether the last record set a code and a height, for code that reads the
                // observation later.
                tdob.targetPointCodeSet = ascii.LastPointCodeSet;
                tdob.targetHeightSet = ascii.LastHeightSet;

                double orgptno = 0.0;

                // Parsed as a double and truncated, so "102.7" gives point 102; names that are not
                // numbers, such as "CP1", leave ptno unset.
                if( Double.TryParse( tdob.targetPointName, out orgptno ) )
                    {
                    tdob.ptno = (uint)orgptno;
                    }

                

                ascii.ReadNext(); //increment i and test for eof
                }

            return observations;
            }

        /// <summary>
        /// Builds one MClayer from entry ix of the DXF layer table (or the AS5 one when there is no
        /// DXF) into the shared layer field. Returns -1 past the end of the table, which ends the
        /// loop in LoadUniqueLayersAndEntities, 0 on success and 1 on an exception, for example a
        /// colour that is not an integer.
        /// </summary>
        public int GetImportFileLayer( int ix )
            {
            int error = 0;

            TableLayer tablelayer = null;

            try
                {
                if( this.DXFData != null )
                    {
                    // Past the end of the table: -1 tells the caller there are no more layers.
                    if( ix >= DXFData.LayerList.Count )
                        {
                        return -1;
                        }

                    tablelayer = DXFData.LayerList[ix];
                    }
                else if( this.AS5Data != null )
                    {
                    if( ix >= AS5Data.LayerList.Count )
                        {
                        return -1;
                        }

                    tablelayer = AS5Data.LayerList[ix];
                    }


                // The new layer is left in the shared layer field for the caller to add or merge.
                if( tablelayer != null )
                    {
                    layer = MClayer.CreateMClayer( IsUndoRedo, true );
                    
                    layer.name = tablelayer.layer; // string will grow

                    // The table's visibility flag becomes 'y' or 'n'.
                    layer.on = (tablelayer.visible ? 'y' : 'n');

                    // colour could be missing - happens occasionally in DXF files
                    // if so we need to apply a default colour
                    if( string.IsNullOrEmpty( tablelayer.colour ) )
                        {
                        layer.colour = MC_Convert.GetDefaultRel3Colour();
                        }
                    else
                        {
                        // int.Parse throws on a non-numeric colour; the catch below turns that
                        // into error 1, which stops the caller's layer loop.
                        layer.colour = int.Parse( tablelayer.colour );
                        }

                    // ID and ParentID get the same fresh layer ID.
                    layer.ID = layer.ParentID = NextLayerId();

                    // Marks the layer as a system layer when its name is one of the reserved
                    // names.
                    layer.system = MC_Constants.TestSystemLayerName( layer.name );

                    // GetMCLayerByName matches on the parent name as well as the name.
                    layer.parentname = layer.name;
                    }
                }
            catch
                {
                error++;
                }

            return error;
            }

        public void CheckCurrentLayer()
            {
            // Compares the shared layer's name with the reader's current layer ignoring case, and
            // stores the current layer in upper case on a match; needs the layer field to be set.
            if( this.DXFData != null )
                {
                if( layer.name.ToUpper() == DXFData.CurrentLayer.ToUpper() )
                    {
                    currentlayer = DXFData.CurrentLayer.ToUpper();
                    }
                }
            else if( this.AS5Data != null )
                {
                if( layer.name.ToUpper() == AS5Data.CurrentLayer.ToUpper() )
                    {
                    currentlayer = AS5Data.CurrentLayer.ToUpper();
                    }
                }
            }


        public int GetEntityLayers()
            {
            // Adds a table entry, visible and with colour "15", for every entity layer name
            // missing from the reader's layer table, so entities on undeclared layers still get a
            // layer when the table is turned into MClayers afterwards.
            if( this.DXFData != null )
                {
                foreach( AnaliticalShape var in DXFData.MasterDrawingList )
                    {
                    if( var.CommonData != null )
                        {
                        if( !string.IsNullOrEmpty( var.CommonData.Layer ) )
                            {
                            if( DXFData.GetLayerByName( var.CommonData.Layer ) == null )
                                {
                                TableLayer tablelayer =
                                    new TableLayer( var.CommonData.Layer, true, "15" );

                                DXFData.LayerList.Add( tablelayer );
                                }
                            }
                        }
                    }
                }
            else if( this.AS5Data != null )
                {
                foreach( AnaliticalShape var in AS5Data.MasterDrawingList )
                    {
                    if( var.CommonData != null )
                        {
                        if( !string.IsNullOrEmpty( var.CommonData.Layer ) )
                            {
                            if( AS5Data.GetLayerByName( var.CommonData.Layer ) == null )
                                {
                                TableLayer tablelayer =
                                    new TableLayer( var.CommonData.Layer, true, "15" );

                                AS5Data.LayerList.Add( tablelayer );
                                }
                            }
                        }
                    }
                }

            // Always 0.
            return 0;
            }


        public int LoadUniqueLayersAndEntities( string defaultCode )
            {
            int ix = 0;

            // Walks the import layer table by index until GetImportFileLayer returns nonzero; that
            // last code is returned, so a complete walk returns -1.
            int error = GetImportFileLayer( ix++ );

            while( error == 0 )
                {
                // A layer whose name (or parent name) already exists is not added; the existing
                // layer is taken instead.
                if( !AddUniqueLayerByName( layer ) )
                    {
                    layer = GetMCLayerByName( layer.name );
                    }

                error = GetImportFileLayer( ix++ );
                }

            // Entities are loaded for every layer in the job, including layers that were there
            // before this import.
            foreach( MClayer xlay in MClayerlist.Values )
                {
                GetImportEntities( xlay, defaultCode );
                }

            return error;
            }

        public int GetImportEntities( MClayer lay, string defaultCode )
            {
            // CheckForPointLists runs before any FindAddMCPoint call reads PointList2D or
            // PointList3D.
            this.CheckForPointLists();

            if( this.DXFData != null )
                {
                // The whole shape list is scanned once per layer, matching the layer name exactly
                // and with case, so the cost grows with layers times shapes.
                foreach( AnaliticalShape var in DXFData.MasterDrawingList )
                    {
                    if( var.CommonData != null && var.CommonData.Layer == lay.name )
                        {
                        AddDXFObject( var, lay, DXFData.Metric, null, defaultCode );
                        }
                    }
                }
            else if( this.AS5Data != null )
                {
                foreach( AnaliticalShape var in AS5Data.MasterDrawingList )
                    {
                    if( var.CommonData != null && var.CommonData.Layer == lay.name )
                        {
                        AddDXFObject( var, lay, AS5Data.Metric, null, defaultCode );
                        }
                    }
                }

            return 0;
            }

        /// <summary>
        /// Sets the code of every layer point to the layer name (at most 10 characters)
        /// </summary>
        public void SetPointCodesToLayerName()
            {
            // The code is the layer name cut to its first 10 characters: "BOUNDARY_FENCE" gives
            // "BOUNDARY_F".
            foreach( MClayer mclay in MClayerlist.Values )
                {
                string code = mclay.name;

                if( code.Length > 10 )
                    {
                    code = mclay.name.Substring( 0, 10 );
                    }

                for( int i = 0; i < mclay.points.Count; i++ )
                    {
                    MCpoint cpoint = mclay.points[i];

                    // Layer references whose point is not in the table are skipped; a point
                    // referenced from several layers ends with the code of the last layer
                    // processed.
                    if( MCpointlist.ContainsKey( cpoint.ptno ) )
                        {
                        MCpointlist[cpoint.ptno].code = code;
                        }
                    }
                }
            }


        /// <summary>
        /// Add a new DXF Layer object
        /// </summary>
        public void AddDXFLayer( int convertedColourId )
            {
            // Works on the shared layer field, filled by GetImportFileLayer, and needs DXFData.
            layer.colour = convertedColourId;

            // A layer with a name already in the job is not added again.
            AddUniqueLayerByName( layer );

            // case insensitive comparison
            if( string.Compare( layer.name, DXFData.CurrentLayer, true ) == 0 )
                {
                currentlayer = DXFData.CurrentLayer.ToUpper();
                }
            }


        private void AddDXFObject(
          AnaliticalShape var,
          MClayer lay,
          bool metric,
          AnaliticalInsert offset,
          string defaultCode )
            {
            // Shapes are matched by their exact type, so a subclass of one of these types is not
            // handled by any branch.
            if( var.GetType() == typeof( AnaliticalLine ) )
                {
                AnaliticalLine analline = (AnaliticalLine)var;

                uint from = analline.FromPoint;
                uint to = analline.ToPoint;

                // When either stored point number is zero, both ends are found or added from the
                // line's geometry.
                if( from == 0 || to == 0 )
                    {
                    AnaliticalPoint point = analline.GetStartPoint();
                    from = FindAddMCPoint( point, lay, metric, offset, defaultCode );

                    point = analline.GetEndPoint();
                    to = FindAddMCPoint( point, lay, metric, offset, defaultCode );
                    }

                // Lines get indirectBy2d false only for a DXF flagged LargeFile; AS5 imports
                // always pass true.
                bool indirectBy2d = true;
                if( this.DXFData != null )
                    {
                    indirectBy2d = !this.DXFData.LargeFile;
                    }

                // A line is added only when both ends are known.
                if( from != 0 && to != 0 )
                    {
                    lay.AddNewLine(
                        NextId(),
                        -1,
                        from,
                        to,
                        indirectBy2d );
                    }
                }
            else if( var.GetType() == typeof( AnaliticalPoint ) )
                {
                AnaliticalPoint point = (AnaliticalPoint)var;

                // The point is added (or found) first, then chain points also feed the polyline
                // builder.
                FindAddMCPoint( point, lay, metric, offset, defaultCode );

                if( point.Chain != 0 )
                    {
                    AddDXFSegment( point, lay, metric, offset, defaultCode );
                    }
                }
            else if( var.GetType() == typeof( Analitical3DFace ) )
                {
                Analitical3DFace face = (Analitical3DFace)var;

                AnaliticalPoint[] points = face.GetCurvePoints();

                if( points != null )
                    {
                    // Corners of a 3D face are loaded under a surface named after the face's
                    // layer.
                    SetSurfaceName( face.CommonData.Layer );
                    
                    for( int j = 0; j < points.Length; j++ )
                        {
                        AnaliticalPoint point = points[j];

                        // Each corner keeps the point number it was given, for use elsewhere.
                        point.PointNo =
                            FindAddMCPoint( point, lay, metric, offset, defaultCode );

                        if( point.Chain != 0 )
                            {
                            AddDXFSegment( point, lay, metric, offset, defaultCode );
                            }
                        }
                    }
                }
            else if( var.GetType() == typeof( AnaliticalInsert ) )
                {
                // Block inserts expand into their block's shapes, transformed by the insert.
                AddDXFInsert( (AnaliticalInsert)var, lay, metric, offset, defaultCode );
                }
            else if( var.GetType() == typeof( AnaliticalText ) )
                {
                AddDXFText( (AnaliticalText)var, lay, metric, offset );
                }
            else if( var.GetType() == typeof( AnaliticalArc ) )
                {
                AddDXFArc( (AnaliticalArc)var, lay, metric, offset, defaultCode );
                }
            }

        public void AddDXFInsert(
          AnaliticalInsert obj,
          MClayer lay,
          bool metric,
          AnaliticalInsert offset,
          string defaultCode )
            {
            // Every block definition with the insert's block name contributes its shapes.
            foreach( AnaliticalShape block in this.DXFData.BlockDrawingList )
                {
                if( ( block.CommonData != null ) &&
                    ( block.CommonData.BlockName == obj.CommonData.BlockName ) &&
                    ( block.GetType() == typeof( AnaliticalBlock ) ) )
                    {
                    foreach( AnaliticalShape shape in
                        ( (AnaliticalBlock)block ).drawingList )
                        {
                        // A shape that inserts the same block again is skipped, which stops an
                        // endless expansion of a block inside itself.
                        if( ( shape.GetType() != typeof( AnaliticalInsert ) ) ||
                            ( shape.CommonData.BlockName != obj.CommonData.BlockName ) )
                            {
                            // Block shapes use the insert as their offset and the DXF merge code
                            // as default code, instead of the caller's default code.
                            this.AddDXFObject( shape, lay, metric, obj, MC_Constants.DefaultDXFMergeCode );
                            }
                        }
                    }
                }
            }

        public void AddDXFSegment(
          AnaliticalPoint obj,
          MClayer lay,
          bool metric,
          AnaliticalInsert offset,
          string defaultCode )
            {
            // A chain collects points in order; each point after the first joins the previous one
            // with a straight segment (previous point type 2) or an arc (type 3).
            AnaliticalChain chain = DXFData.GetChain( obj.Chain );

            // The first point of a chain only starts it; no segment is drawn yet.
            if( chain == null )
                {
                chain = new AnaliticalChain( obj.Chain );
                chain.controlPoints.Add( obj );
                this.DXFData.CurrentChains.Add( chain );
                }
            else
                {
                // The previous point is read before this one is appended, so it really is the
                // previous vertex.
                AnaliticalPoint lastpoint = chain.GetLastPoint();

                chain.controlPoints.Add( obj );
    
                uint topt = this.FindAddMCPoint( obj, lay, metric, offset, defaultCode );

                // Type 2: a straight line from the previous vertex to this one.
                if( lastpoint != null && lastpoint.PointType == 2 )
                    {
                    uint frpt = this.FindAddMCPoint( lastpoint, lay, metric, offset, defaultCode );

                    bool indirectBy2d = true;
                    if( this.DXFData != null )
                        {
                        indirectBy2d = !this.DXFData.LargeFile;
                        }

                    lay.AddNewLine(
                        this.NextId(),
                        -1,
                        frpt,
                        topt,
                        indirectBy2d );
                    }
                else if( lastpoint != null && lastpoint.PointType == 3 )
                    {
                    // Type 3: an arc from the previous vertex to this one, with its bulge held on
                    // the previous vertex.
                    uint frpt = this.FindAddMCPoint( lastpoint, lay, metric, offset, defaultCode );

                    //find centre point
                    double e1 = lastpoint.x;
                    double n1 = lastpoint.y;
                    double e2 = obj.x;
                    double n2 = obj.y;

                    // Midpoint of the chord: from (0,0) to (10,0) gives (5,0).
                    double ce = (e1 + e2) / 2;
                    double cn = (n1 + n2) / 2;

                    double polbrg = 0;
                    double offsetbrg = 0;
                    double orthobrg = 0;
                    double perpoff = 0;
                    double fracdtu = 0;
                    double radus = 0;

                    // Bearing and length of the chord; half the length is given to brgint below.
                    SurveyMaths.polar( (e2 - e1), (n2 - n1), ref polbrg, ref perpoff );

                    // The DXF bulge is the tangent of a quarter of the included angle, so
                    // 2·atan(bulge) is half of it: a bulge of 1 (a semicircle) gives 90 degrees.
                    double cde1 = SurveyMaths.radtodeg( (2 * System.Math.Atan( lastpoint.Bulge ) ) );

                    // The sign of the bulge decides which side of the chord the perpendicular
                    // offset bearing lies on.
                    if( cde1 > 0 )
                        {
                        offsetbrg = polbrg + 90;
                        orthobrg = offsetbrg - cde1 - 180;
                        }
                    else
                        {
                        offsetbrg = polbrg - 90;
                        orthobrg = offsetbrg - cde1 - 180;
                        }

                    // brgint works out the radius from the chord half-length and the bearings
                    // found above.
                    SurveyMaths.brgint( orthobrg, offsetbrg, polbrg, ( perpoff / 2 ),
                        ref fracdtu, ref radus );

                    double de = 0, dn = 0;
                    // The centre lies -radus along the offset bearing from the chord midpoint.
                    SurveyMaths.coord( SurveyMaths.degrees( offsetbrg ), -radus, ref de, ref dn );

                    double centreE = ce + de;
                    double centreN = cn + dn;

                    // The centre becomes a job point at the height of the previous vertex.
                    AnaliticalPoint centerP = new AnaliticalPoint( centreE, centreN, lastpoint.z );
                    uint centrept = this.FindAddMCPoint( centerP, lay, metric, offset, defaultCode );

                    // A positive bulge stores the arc from the previous vertex to this one; a
                    // negative bulge swaps the two ends passed to AddNewArc.
                    if( cde1 > 0 )
                        {
                        lay.AddNewArc(
                            this.NextId(),
                            -1,
                            frpt,
                            centrept,
                            topt );
                        }
                    else
                        {
                        lay.AddNewArc(
                         this.NextId(),
                         -1,
                         topt,
                         centrept,
                         frpt );
                        }
                    }
                }
            }

        public void AddDXFArc(
          AnaliticalArc obj,
          MClayer lay,
          bool metric,
          AnaliticalInsert offset,
          string defaultCode )
            {
            // Stored point numbers are used directly when all three are present.
            uint from = obj.FromPoint;
            uint to = obj.ToPoint;
            uint center = obj.CentrePoint;

            // Otherwise the ends are computed from the centre, radius and angles.
            if( from == 0 || to == 0 || center == 0 )
                {
                AnaliticalPoint pnt = obj.GetStartPoint();

                double cde = 0, cdn = 0;

                // DXF angles run counter-clockwise from east, while bearings run clockwise from
                // north, so 90 - angle converts: StartAngle 0 gives bearing 90 (east of the
                // centre), StartAngle 90 gives bearing 0 (north).
                double angle = SurveyMaths.degrees( 90 - obj.StartAngle );
                double angle2 = SurveyMaths.degrees( 90 - obj.EndAngle );

                SurveyMaths.coord( SurveyMaths.degrees( angle ), obj.Radius, ref cde, ref cdn );

                // End point = centre + offset at the start bearing; GetStartPoint supplies the
                // centre here.
                double x = pnt.x + cde;
                double y = pnt.y + cdn;

                AnaliticalPoint pt = new AnaliticalPoint( x, y, pnt.z );
                from = this.FindAddMCPoint( pt, lay, metric, offset, defaultCode );

                SurveyMaths.coord( SurveyMaths.degrees( angle2 ), obj.Radius, ref cde, ref cdn );


                x = pnt.x + cde;
                y = pnt.y + cdn;

                AnaliticalPoint pt2 = new AnaliticalPoint( x, y, pnt.z );
                to = this.FindAddMCPoint( pt2, lay, metric, offset, defaultCode );

                // The centre point itself is found or added last.
                center = this.FindAddMCPoint( pnt, lay, metric, offset, defaultCode );

                lay.AddNewArc(
                   this.NextId(),
                   -1,
                   from,
                   center,
                   to );
                }
            else
                {
                // Known points: the arc is stored from, centre, to, with a fresh ID.
                lay.AddNewArc(
                        this.NextId(),
                        -1,
                        from,
                        center,
                        to );
                }
            }

        public void AddDXFText(
          AnaliticalText obj,
          MClayer lay,
          bool metric,
          AnaliticalInsert offset )
            {
            // The text gets a fresh ID; its content and position come from the DXF text.
            MCtext txt = MCtext.CreateMCtext( IsUndoRedo, this.NextId(), 0, 0, 0 );

            // Copies the DXF text fields into the new text.
            obj.CopyText( txt );


            //arc and lines do it by offsetting the points
            if( offset != null )
                {
                double e = txt.e;
                double n = txt.n;
                double z = 0;

                OffsetScaleRotate( offset, ref e, ref n, ref z );

                txt.e = e;
                txt.n = n;

                // Inside a block the insert's rotation is taken off the text rotation and the
                // height is scaled by the insert's Y scale.
                txt.rot -= offset.Rot;
                txt.ht *= offset.Sy1;
                }


            // Imperial drawings have position and height converted; rotation is not a distance and
            // stays.
            if( !metric )
                {
                txt.e = PgmSet.ConvertDXFDistance( txt.e, metric );
                txt.n = PgmSet.ConvertDXFDistance( txt.n, metric );
                txt.ht = PgmSet.ConvertDXFDistance( txt.ht, metric );
                }


            // The text goes straight into the layer's text list; it does not pass through the
            // point table.
            lay.texts.Add( txt );
            }


        /// <summary>
        /// Read the McdHead
        /// </summary>
        /// <returns>Error Code, 0 = ok else not ok</returns>
        public int ReadMcdHead()
            {
            int error = 0;

            // Shifts are cleared before reading; only the release-1 header sets them, and
            // ReadSinglePoint passes them to release-1 points.
            shifte = 0;
            shiftn = 0;

            try
                {
                // sea.pos is not reset here; it relies on OpenWorker having set it to zero.
                mem.Position = 0;

                // The first 16-bit value decides which header layout follows.
                release = memr.ReadUInt16();


                // Release 1: no file ID, a 6-character current layer, a 16-bit point count, and
                // the release-1 header block that yields the shifts.
                if( IsReleaseOne )
                    {
                    this.fileID = 0;

                    this.currentlayer = MCDtools.CharToString( memr, 6 );
                    sea.pos += 6;

                    this.filesizepoints = memr.ReadUInt16();
                    sea.pos += 4;


                    //we could be loading a r1 as a r2
                    //we heave to handle shifte shiftn
                    sea.pos += MChead.LoadR1( memr, ref shifte, ref shiftn );
                    }
                else
                    {
                    // Later releases: file ID, 20-character current layer, one version byte, a
                    // 32-bit point count, then the header block, the layout WriteHead produces.
                    this.fileID = memr.ReadUInt16();
                    sea.pos += 4;

                    this.currentlayer = MCDtools.CharToString( memr, 20 );

                    // The 21 added below covers the layer name and this byte.
                    this.VersionInternal = memr.ReadByte();

                    sea.pos += 21;

                    // Number of point records that follow; ReadAllPoints loops this many times.
                    this.filesizepoints = memr.ReadUInt32();

                    sea.pos += 4;

                    sea.pos += MChead.Load( memr );
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }
            catch( Exception )
                {
                error++;
                }
            finally
                {
                // Checked in finally so a newer release is reported even after a read failure: a
                // clean read of a newer file returns 100, a failed one 101.
                if( this.release > PgmSet.MCD_RELEASE )
                    {
                    error += 100;
                    }
                }

            return error;
            }

        public int ReadAllPoints( SerializationEventArgs e )
            {
            int error = 0;


            // Loops over the stored point count; the result is always 0 and the outcome is left in
            // e.ErrorCode.
            uint filesize = this.filesizepoints;

            if( e.RecoverFile )
                {
                // Recovery allows 1000 reads beyond the stored count, so a file whose count is too
                // low still yields its extra points; the loop stops at the first failed read.
                filesize += 1000;
                }


            for( uint i = 0; i < filesize; i++ )
                {
                // ReadSinglePoint reports 1 only at the end of the stream; other read exceptions
                // return 0.
                e.ErrorCode = ReadSinglePoint();

                // In recovery with more than 300 expected reads, e.Error is cleared after every
                // read.
                if( e.RecoverFile && filesize > 300 ) //wind 98 can hang on small files
                    {
                    e.Error = false;
                    }

                try
                    {
                    // A point number already in the table makes Add throw, which is ignored, so
                    // the first point with that number is kept.
                    this.MCpointlist.Add( this.ptno, this.currentPoint );
                    }
                catch
                    {
                    }

                // Stops at the first error, normally the end of the point section's data.
                if( e.ErrorCode > 0 )
                    {
                    break;
                    }
                }

            return error;
            }

        public int ReadAllSymbols()
            {
            int error = 0;

            // Release-1 files have no symbol section; reaching the end of the data or having no
            // readable reader also returns 0 without reading.
            if( IsReleaseOne )
                {
                return error;
                }

            if( this.memr.BaseStream.Length <= this.memr.BaseStream.Position )
                {
                return error;
                }

            if( !this.ValidReader() )
                {
                return error;
                }


            // Two passes: 's' reads the symbol block's count, 'l' the line-style block's count,
            // each followed by that many symbol records.
            char[] funcs = { 's', 'l' };
            int count = 0;

            for( int j = 0; j < 2; j++ )
                {
                // This call only reads the 16-bit count and the reserved value; the symbol object
                // it makes is replaced by the first 'd' read.
                error += ReadSymbols( funcs[j] );

                if( funcs[j] == 's' )
                    {
                    count = symbolcount;

                    // 2000 or more symbols or line styles raises a prompt; if the user stops,
                    // error becomes 1 and the section is left unread.
                    if( StopOnFileWarning( "Symbols", count ) )
                        {
                        error = 1;
                        }
                    }
                else if( funcs[j] == 'l' )
                    {
                    count = linestylecount;

                    if( StopOnFileWarning( "LineStyles", count ) )
                        {
                        error = 1;
                        }
                    }

                if( error > 0 )
                    {
                    break;
                    }

                // Each record is a symbol header, then nlins line records, then narcs arc records,
                // the order WriteSymbol writes them.
                for( int i = 0; i < count; i++ )
                    {
                    error += ReadSymbols( 'd' );

                    // 9000 or more lines or arcs in one symbol raises a prompt; stopping leaves
                    // this block unread.
                    if( StopOnFileWarning( "SymbolLines", (int)symbol.nlins ) ||
                        StopOnFileWarning( "SymbolArcs", (int)symbol.narcs ) )
                        {
                        error = 1;
                        break;
                        }

                    for( int k = 0; k < symbol.nlins; k++ )
                        {
                        error += ReadSymbolLine();

                        if( error > 0 )
                            {
                            break;
                            }

                        symbol.lines.Add( symbolline );
                        }

                    for( int k = 0; k < symbol.narcs; k++ )
                        {
                        error += ReadSymbolArc();

                        if( error > 0 )
                            {
                            break;
                            }

                        symbol.arcs.Add( symbolarc );
                        }

                    // The finished symbol goes to the list for the block being read.
                    if( funcs[j] == 's' )
                        {
                        this.MCsymbollist.Add( this.symbol );
                        }
                    else if( funcs[j] == 'l' )
                        {
                        this.MClinestylelist.Add( this.symbol );
                        }
                    }
                }

            return error;
            }

        /// <summary>
        /// Immediately seek the current file position to the current point location.
        /// This is normally used when the read of a single point fails or we recognise
        /// we are at the end of the set for the last point/new layer
        /// </summary>
        public void ReversePoint()
            {
            //go back a point to read next layer
            sea.pos -= this.PointSize;
            // Steps back one whole record: with PointSize 30, sea.pos 1030 becomes 1000 and the
            // stream is moved to that byte.
            memr.BaseStream.Seek( sea.pos, System.IO.SeekOrigin.Begin );
            }

        /// <summary>
        /// Read a single point
        /// </summary>
        /// <returns>Error Code.  0 = no error</returns>
        public int ReadSinglePoint()
            {
            int error = 0;
            int temp_pt = 0;

            try
                {
                // A new object for every call, so each point added to the table is its own
                // instance.
                currentPoint = MCfilept.CreateMCfilept( IsUndoRedo, 0.0, 0.0, 0.0f, false, 0, null );

                // Release-1 point numbers are 16-bit and others 32-bit; temp_pt keeps that size
                // for the PointSize sum below.
                if( IsReleaseOne )
                    {
                    this.ptno = memr.ReadUInt16();

                    sea.pos += 2;

                    temp_pt = 2;
                    }
                else
                    {
                    this.ptno = memr.ReadUInt32();

                    sea.pos += 4;

                    temp_pt = 4;
                    }

                // On the first point sea.pos after the number is kept in PointSize, and the body's
                // length is added to it below.
                if( this.PointSize == 0 )
                    {
                    //this is first pt in file, so work out distance
                    PointSize = sea.pos;

                    if( IsReleaseOne )
                        {
                        //we could be loading a r1 as a r2
                        //we have to handle shifte shiftn
                        sea.pos += currentPoint.LoadR1( memr, shifte, shiftn );
                        }
                    else
                        {
                        sea.pos += currentPoint.Load( memr );
                        }

                    // Body length plus number length: with sea.pos 40 after the number and 66
                    // after the body, PointSize = |40 - 66| + 4 = 30.
                    PointSize = Math.Abs( PointSize - sea.pos ) + temp_pt;
                    }
                else
                    {
                    if( IsReleaseOne )
                        {
                        //we could be loading a r1 as a r2
                        //we have to handle shifte shiftn
                        sea.pos += currentPoint.LoadR1( memr, shifte, shiftn );
                        }
                    else
                        {
                        sea.pos += currentPoint.Load( memr );
                        }
                    }


                //This is here because r1 does not have ptno as its field key
                //so we have to get it from here and set it inside this object
                currentPoint.ptno = this.ptno;

                // Tracks the range of point numbers read so far; Clear starts them at 0 and
                // uint.MaxValue.
                if( this.highpoint < ptno )
                    {
                    this.highpoint = ptno;
                    }

                if( this.lowpoint > ptno )
                    {
                    this.lowpoint = ptno;
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }
            catch( Exception )
                {
                }

            // Non end-of-stream exceptions are swallowed above and return 0, so only running out
            // of data stops ReadAllPoints.
            return error;
            }

        public int ReadSymbols( char func )
            {
            int error = 0;

            try
                {
                symbol = MCsymbol.CreateMCsymbol( IsUndoRedo );

                // 's' and 'l' read a block header: the count, then a 16-bit value written as 0 by
                // SaveSymbols and skipped here.
                if( func == 's' )
                    {
                    this.symbolcount = this.memr.ReadUInt16();

                    this.memr.ReadUInt16();
                    sea.pos += 4;
                    }
                else if( func == 'l' )
                    {
                    this.linestylecount = this.memr.ReadUInt16();

                    this.memr.ReadUInt16();
                    sea.pos += 4;
                    }
                else if( func == 'd' )
                    {
                    // 'd' loads one symbol record into the new symbol; any other character reads
                    // nothing and returns 0.
                    sea.pos += symbol.Load( this.memr );
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }


        public int ReadSymbolLine()
            {
            int error = 0;

            try
                {
                // The shared symbolline field gets a new object each time; ReadAllSymbols adds it
                // to the current symbol.
                symbolline = MClinesym.CreateMClinesym( IsUndoRedo );

                sea.pos += symbolline.Load( memr );
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }


        public int ReadSymbolArc()
            {
            int error = 0;

            try
                {
                // Same pattern as ReadSymbolLine, for the shared symbolarc field.
                symbolarc = MCarcsym.CreateMCarcsym( IsUndoRedo );

                sea.pos += symbolarc.Load( memr );
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }

        public void ReadLayerAndLayerData( SerializationEventArgs e )
            {
            // addNow is set by ReadLayer: true for a newly created layer, false when the record
            // was merged into a layer that already exists.
            bool addNow = true;

            if( e.ErrorCode == 0 )
                {
                // Layers are read until ReadLayer reports no more data (1) or a layer's data fails
                // to read.
                e.ErrorCode = ReadLayer( ref addNow );
                while( e.ErrorCode == 0 )
                    {
                    // The layer's attributes are checked before its data is read.
                    layer.CheckAllAttributes();

                    //if R1 we have not symbol number need for backward
                    //compatability inheritted r1 files
                    if( layer.ltype < 0 || layer.ltype > this.MClinestylelist.Count )
                        {
                        // ltype is a 1-based line-style index with 0 for none; with 3 line styles,
                        // 3 is kept and 5 becomes 0.
                        layer.ltype = 0;
                        }

                    //read the layer's data
                    e.ErrorCode = ReadLayerData();

                    if( e.ErrorCode == 0 )
                        {
                        // Only a new layer is added, keyed by the ID ReadLayer gave it; a merged
                        // layer is already in the dictionary.
                        if( addNow )
                            {
                            AddUniqueLayerByName( layer.ID, layer );
                            }

                        // Next layer header; a nonzero code ends the loop.
                        e.ErrorCode = ReadLayer( ref addNow );
                        }
                    }
                }
            }

        public int ReadLayer( ref bool addNow )
            {
            int error = 0;

            // Defaults to true so every return path leaves it set; only the merge branch clears
            // it.
            addNow = true;

            // No readable reader: 1 ends the layer loop at once.
            if( !this.ValidReader() )
                {
                return 1;
                }

            try
                {
                layer = MClayer.CreateMClayer( IsUndoRedo );


                // Nothing left in the stream means no more layers: error 1.
                if( this.memr.BaseStream.Length > this.memr.BaseStream.Position )
                    {
                    if( IsReleaseOne )
                        {
                        //we could be loading a r1 as a r2
                        sea.pos += layer.LoadR1( memr );
                        }
                    else if( IsReleaseTwo )
                        {
                        // might have been an inherited release 2 driven by autocad (has autocad colour numbers)
                        sea.pos += layer.Load( this.memr );

                        // Release-2 layers, other than system and range-named ones, have their
                        // colours converted to the release-3 scheme; range names are converted for
                        // all of them.
                        if( !MC_Convert.IsLayerSystemName( layer.name, true ) &&
                            !MC_Convert.IsLayerRangeName( layer.name, false ) )
                            {
                            layer.ChangeColoursToR3();
                            }

                        layer.ChangeRangeNameToR3();
                        }
                    else
                        {
                        sea.pos += layer.Load( this.memr );
                        }

                    // Names are matched ignoring case and through GetValidName, so a record may
                    // merge into a layer already in the job.
                    MClayer currentLayer = GetMCLayerByName( layer.name );

                    // New layer: its lists are created and it gets a fresh ID, with ParentID the
                    // same.
                    if( currentLayer == null )
                        {
                        layer.CreateLists();

                        layer.ID = layer.ParentID = NextLayerId();

                        layer.SetNameAndDefaults( layer.name );
                        }
                    else
                        {
                        // Existing layer: the record's attributes and counts are copied onto it,
                        // so ReadLayerData reads the right number of records and appends them to
                        // the existing lists.
                        currentLayer.CopyAttributes( layer );

                        currentLayer.npts = layer.npts;
                        currentLayer.nlins = layer.nlins;
                        currentLayer.narcs = layer.narcs;
                        currentLayer.ntxts = layer.ntxts;

                        // From here on the shared layer field refers to the existing layer.
                        layer = currentLayer;

                        addNow = false;
                        }
                    }
                else
                    {
                    //we didn't read anything
                    error++;
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }

        public int ReadLayerData()
            {
            int error = 0;
            // Holds the point numbers of the last kept record; only a record that repeats the one
            // just kept is dropped. Points 12, 12, 13 keep 12 and 13; 12, 13, 12 keeps all three.
            UInt32[] checkPoint = new UInt32[3];

            try
                {
                //Load the Points for this layer
                for( int j2 = 0; j2 < layer.npts; j2++ )
                    {
                    error += ReadLayerPoint();

                    if( error > 0 )
                        {
                        break;
                        }

                    //check for duplicates
                    if( layerpoint.ptno != checkPoint[0] )
                        {
                        // A first point numbered 0 equals the zeroed array and is dropped too.
                        this.layer.points.Add( this.layerpoint );

                        layerpoint.CopyTo( checkPoint );
                        }
                    }

                // Cleared between record kinds so a line is never compared with the last point.
                checkPoint[0] = checkPoint[1] = checkPoint[2] = 0;


                //Load the Lines for this layer
                for( int j2 = 0; j2 < layer.nlins; j2++ )
                    {
                    error += ReadLayerLine();

                    if( error > 0 )
                        {
                        break;
                        }

                    //check for duplicates
                    if( layerline.from != checkPoint[0] ||
                        layerline.topt != checkPoint[1] )
                        {
                        // Lines are compared on their from and to numbers only.
                        this.layer.lines.Add( this.layerline );

                        layerline.CopyTo( checkPoint );
                        }
                    }

                checkPoint[0] = checkPoint[1] = checkPoint[2] = 0;

                //Load the Arcs for this layer
                for( int j2 = 0; j2 < layer.narcs; j2++ )
                    {
                    error += ReadLayerArc();

                    if( error > 0 )
                        {
                        break;
                        }

                    //check for duplicates
                    if( layerarc.from != checkPoint[0] ||
                        layerarc.topt != checkPoint[1] ||
                        layerarc.centre != checkPoint[2] )
                        {
                        // Arcs are compared on from, to and centre.
                        this.layer.arcs.Add( this.layerarc );

                        layerarc.CopyTo( checkPoint );
                        }
                    }


                //Some files hold each text twice in a row; skip the repeats
                string strTxt = "";
                string strFont = "";
                double htTxt = 99999; // impossible value
                double rotTxt = 99999;  // impossible value
                PointW posTxt = new PointW( double.MaxValue, double.MaxValue );  //start with impossible value

                //Load the Texts for this layer
                for( int j2 = 0; j2 < layer.ntxts; j2++ )
                    {
                    // Texts are compared with the last kept text on position, string, height,
                    // rotation and font.
                    error += ReadLayerText();

                    if( error > 0 )
                        {
                        break;
                        }

                    //Compare the text with the previous one,
                    //if a match ignore the text because it has already been loaded.
                    if( !layertext.IsSameText( posTxt, strTxt, htTxt, rotTxt, strFont ) )
                        {
                        // The kept text becomes the new reference for the next comparison.
                        this.layer.texts.Add( this.layertext );
                        strTxt = layertext.str;
                        strFont = layertext.font;
                        htTxt = layertext.ht;
                        rotTxt = layertext.rot;
                        posTxt.Copy( layertext.e, layertext.n );
                        }
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }


            return error;
            }

        public int ReadLayerPoint()
            {
            int error = 0;

            try
                {
                layerpoint = MCpoint.CreateMCpoint(
                    IsUndoRedo, 0, 0 );

                if( IsReleaseOne )
                    {
                    // if release 1 then don't load point number
                    sea.pos += layerpoint.LoadR1( memr, NextId() );
                    }
                else
                    {
                    // Every record gets a new ID from NextId as it loads, including records later
                    // dropped as repeats, so IDs can have gaps.
                    sea.pos += layerpoint.Load( memr, NextId() );
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }

        public int ReadLayerLine()
            {
            int error = 0;

            try
                {
                layerline = MCline.CreateMCline( IsUndoRedo, 0, 0, 0 );

                if( IsReleaseOne )
                    {
                    // Release-1 lines and arcs use the older record layout.
                    sea.pos += layerline.LoadR1( memr, NextId() );
                    }
                else
                    {
                    sea.pos += layerline.Load( memr, NextId() );
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }


        public int ReadLayerArc()
            {
            int error = 0;

            try
                {
                layerarc = MCarc.CreateMCarc( IsUndoRedo, 0, 0, 0, 0 );

                if( IsReleaseOne )
                    {
                    sea.pos += layerarc.LoadR1( memr, NextId() );
                    }
                else
                    {
                    sea.pos += layerarc.Load( memr, NextId() );
                    }
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }

            return error;
            }


        public int ReadLayerText()
            {
            int error = 0;

            try
                {
                layertext = MCtext.CreateMCtext( IsUndoRedo, 0, 0, 0, 0 );

                // Texts have one layout for all releases.
                sea.pos += layertext.Load( memr, NextId() );
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }


            return error;
            }

        public int GetSymbolIndex( string code )
            {
            // The result is 1-based; for example, a match at list position 2 returns 3.
            int ix = 0; //  0 = no symbol, else symix + 1;


            #region 6000 - Contour Line with Text

            //  Return the base symbol name as returned by 'symbolscalecode()'

            if( !string.IsNullOrEmpty( code ) )
                {
                string symname = "";

                // SymbolCodeScale leaves the base symbol name in symname.
                MCDtools.SymbolCodeScale( code, ref symname );

                for( int i = 0; i < MCsymbollist.Count; i++ )
                    {
                    MCsymbol sym = (MCsymbol)MCsymbollist[i];

                    // First non-deleted symbol whose name equals it exactly, with case.
                    if( sym != null && !sym.Deleted && sym.name == symname )
                        {
                        ix = i + 1;
                        break;
                        }
                    }
                }

            #endregion


            return ix;
            }


        #region Dealing With Surfaces

        /// <summary>
        /// Read All the Triangles in the file
        /// </summary>
        /// <returns>Error Code</returns>
        public int ReadAllTriangles()
            {
            // Without a surface manager nothing is read and 0 is returned.
            if( !this.IsSurfaceManagerValid )
                {
                return 0;
                }

            int error = 0;

            bool valid = true;

            StringBuilder triData = new StringBuilder();

            // Reads until ReadSingleTriangle hits the end of the text stream; each valid edge goes
            // to the job-level manager.
            while( error == 0 )
                {
                VertexEdge edge = new VertexEdge();
                valid = true;

                error += ReadSingleTriangle( edge, ref valid, ref triData );

                if( valid )
                    {
                    // Just Add the Edge & Vertices for the Data
                    SurfaceMng.AddEdgeVertex( edge );
                    }
                }


            // Surface XML gathered while reading is parsed only when longer than 10 characters;
            // shorter or empty text leaves a fresh, empty MCSurfaces.
            if( triData.Length > 10 )
                {
                SurfaceData = MCSurfaces.GetTextXML( triData.ToString() );

                //this will LOAD AND ADD all breaks etc from an external file
                SurfaceData.LoadFromExternalSurfaces();
                }
            else
                {
                // An empty set rather than null, so later SurfaceData calls still work.
                SurfaceData = new MCSurfaces();
                }
            return error;
            }


        /// <summary>
        /// THIS FUNCTION READS EACH TRIANGLE FROM THE MAIN FILE
        /// IT DOES NOT READ THE DATA FROM THE EXTERNAL FILE
        /// </summary>
        /// <param name="edge">Vertex Edge Object</param>
        /// <param name="valid">Valid Indicator for the Triangle data, v & n</param>
        /// <param name="triData">Collected surface text data</param>
        /// <returns></returns>
        public int ReadSingleTriangle( VertexEdge edge, ref bool valid, ref StringBuilder triData )
            {
            int error = 0;

            try
                {
                // Reads through the text reader memtr, so it needs the text branch of OpenWorker.
                sea.pos += edge.Load( memtr, ref valid, ref triData );

                // Each record adds 2 to the position beyond what Load reports.
                sea.pos += 2;
                }
            catch( System.IO.EndOfStreamException )
                {
                error++;
                }


            return error;
            }
        #endregion


        /// <summary>
        /// Add Unique Layer by ID and string name
        /// </summary>
        /// <param name="layer">Layer Object from this.layer</param>
        /// <returns></returns>
        public bool AddUniqueLayerByName( MClayer layer )
            {
            // Uses the layer's own ID, so a layer with ID 0 gets a new one in the overload below.
            return this.AddUniqueLayerByName(
                layer.ID,
                layer );
            }

        /// <summary>
        /// Add Unique Layer by ID and string name
        /// </summary>
        /// <param name="layerid">ID of new layer</param>
        /// <param name="layer">Layer Object from this.layer</param>
        /// <returns></returns>
        public bool AddUniqueLayerByName( long layerid, MClayer layer )
            {
            // A name already present, matched ignoring case on name or parent name, leaves the job
            // unchanged and returns false.
            if( GetMCLayerByName( layer.name ) == null )
                {
                // ID 0 means unassigned: a fresh layer ID is taken and written to the layer.
                if( layerid == 0 )
                    {
                    layerid = NextLayerId();
                    layer.ID = layer.ParentID = layerid;
                    }

                // The dictionary key is the ID passed in, which need not be the layer's own ID
                // when the caller gave another nonzero one.
                this.MClayerlist.Add( layerid, layer );

                return true;
                }

            return false;
            }


        /// <summary>
        /// Resets the existing layer within a DXF file to a line style id
        /// </summary>
        /// <param name="syms">Symbols</param>
        /// <param name="mlay">MCD Layer to update</param>
        public void ResetLayerLineType( string[] syms, MClayer mlay )
            {
            // ltype 0 or less means no line style and is left alone.
            if( mlay.ltype > 0 )
                {
                // Converts the 1-based ltype into a 0-based index into this job's line-style list.
                int ix = mlay.ltype - 1;

                if( ix > -1 && ix < this.MClinestylelist.Count )
                    {
                    MCsymbol sym = (MCsymbol)this.MClinestylelist[ix];

                    // Finds the same line-style name in syms and stores its 1-based position:
                    // ltype 2 naming "DASH" with syms {"CONT","DASH"} stays 2, and becomes 0 when
                    // "DASH" is not in syms.
                    if( syms != null && syms.Length > 0 )
                        {
                        int i = 0; 
                        ix = 0; //  0 = no symbol, else symix + 1;
                        foreach( string s in syms )
                            {
                            if( s == sym.name )
                                {
                                ix = i + 1;
                                break;
                                }

                            i++;
                            }
                        }
                    } 
                else
                    {
                    ix = 0;
                    }

                // Out-of-range indexes end as 0, no line style.
                mlay.ltype = ix;
                }
            }

        public void AddToExistingLayer( long existingid, MClayer mergelayer )
            {
            // An unknown ID does nothing.
            MClayer mcl = GetMCLayer( existingid );

            if( mcl != null )
                {
                foreach( MCpoint point in mergelayer.points )
                    {
                    // Each moved entity gets a fresh ID in this job; the objects themselves move,
                    // with mergelayer still referring to them.
                    point.ID = NextId();

                    mcl.points.Add( point );
                    }

                foreach( MCline line in mergelayer.lines )
                    {
                    line.ID = NextId();

                    mcl.lines.Add( line );
                    }

                foreach( MCarc arc in mergelayer.arcs )
                    {
                    arc.ID = NextId();

                    mcl.arcs.Add( arc );
                    }

                // keeps linking between multi-line strings

                ushort lastChain = mcl.GetLastTextChain();

                // Texts with a nonzero chain get chain numbers after the layer's last one, each
                // text taking the next value.
                foreach( MCtext txt in mergelayer.texts )
                    {
                    txt.ID = NextId();

                    if( txt.chain != 0 )
                        {
                        lastChain++;
                        txt.chain = lastChain;
                        }

                    mcl.texts.Add( txt );
                    }
                }
            }


        /// <summary>
        /// Retrieves an MCD Layer By its ID
        /// </summary>
        /// <param name="id">Id of the layer</param>
        /// <returns>An MCD Layer, else null</returns>
        public MClayer GetMCLayer( long id )
            {
            // Returns null instead of throwing for an unknown ID.
            if (this.MClayerlist.ContainsKey(id))
                {
                return this.MClayerlist[id];
                }

            return null;
            }


        public void Dump()
            {
            Dump( "" );
            }

        public void Dump( string from )
            {
            }

        public int AddLostPoints( SortedList lp, string layername )
            {
            // Returns how many points were linked; an unknown layer name gives 0.
            int ix = 0;
            MClayer mclayer = GetMCLayerByName( layername );

            if( mclayer != null )
                {
                foreach( uint i in lp.Keys )
                    {
                    // Keys of lp are point numbers; only numbers still in the point table get a
                    // new reference on the layer.
                    if( GetFilePoint( i ) != null )
                        {
                        mclayer.AddPoint( NextId(), i, false );
                        ix++;
                        }
                    }
                }

            return ix;
            }

        public int RemoveLostPoints( SortedList lp )
            {
            // Returns how many points were removed.
            int ix = 0;

            foreach( uint i in lp.Keys )
                {
                // ValidOwner is set by VerifyPoints, so that should run first; points still owned
                // by a layer stay.
                if (this.MCpointlist.ContainsKey(i) && 
                    !this.MCpointlist[i].ValidOwner)
                    {
                    this.MCpointlist.Remove(i);
                    ix++;
                    }
                }

            return ix;
            }

        public int VerifyLayers( int len )
            {
            int ix = 0;

            foreach( MClayer mlay in MClayerlist.Values )
                {
                // Counts layer names longer than len after trimming spaces.
                if( mlay.name.Trim().Length > len )
                    {
                    ix++;
                    }
                }

            return ix;
            }

        /// <summary>
        /// return the mclayer with name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public MClayer GetMCLayerByName( string name )
            {
            return GetMCLayerByName( name, 0 );
            }

        public MClayer GetMCLayerByName( string name , long id)
            {
            // With id 0 the search starts at the first layer; with a nonzero id only layers after
            // the layer with that ID are tested, which finds the next layer with the same name. If
            // that ID is never met the result is null.
            bool found = ( id != 0 ) ? false : true;

            foreach( MClayer mclayer in MClayerlist.Values )
                {
                if( found )
                    {
                    // Stored names are cleaned by GetValidName and then compared ignoring case;
                    // the search name is used as given.
                    string testname = CStools.GetValidName( mclayer.name );
                    string parentname = CStools.GetValidName( mclayer.parentname );
                    if (string.Compare(testname, name, true) == 0 || string.Compare(parentname, name, true) == 0 )
                        {
                        return mclayer;
                        }
                    }
                else
                    {
                    // Layers up to and including the one with this ID are passed over.
                    if( mclayer.ID == id )
                        {
                        found = true;
                        }
                    }
                }

            return null;
            }

        public string GetNotVisibleLayerNames()
            {
            StringBuilder layerNames = new StringBuilder();

            // Names are wrapped in colons: hidden TREES and KERB give ":TREES:KERB:", and none
            // hidden gives ":", so a caller can search for ":NAME:".
            layerNames.Append( ":" );

            foreach( MClayer mlay in this.MClayerlist.Values )
                {
                if( !mlay.IsOn )
                    {
                    layerNames.Append( mlay.name );
                    layerNames.Append( ":" );
                    }
                }

            return layerNames.ToString();
            }

        public void ResetLayerAttributes()
            {
            foreach( MClayer mclayer in MClayerlist.Values )
                {
                mclayer.attribute = 0;
                }
            }



        public void CanDeletePoints(
          SortedList<uint, bool> objects,
          bool dgs )
            {
            // For a DGS job, entries marked true for deletion whose point code is a keep code are
            // turned to false.
            if( objects.Count > 0 )
                {
                bool try_again;

                do
                    {
                    try_again = false;

                    // Changing a value during this foreach would break the enumeration, so the
                    // loop stops after each change and starts over; the restarts end when a pass
                    // changes nothing.
                    foreach( uint key in objects.Keys )
                        {
                        if( objects[key] )
                            {
                            MCfilept pt = this.GetFilePoint( key );

                            if( pt != null )
                                {
                                if( dgs &&
                                    MC_Constants.IsDGSKeepPointCode( pt.code ) )
                                    {
                                    objects[key] = false;
                                    try_again = true;
                                    break;
                                    }
                                }
                            }
                        }
                    }
                while( try_again );
                }
            }

        public bool CanDeleteLayer( long layerID, SortedList objects )
            {
            // Empty objects: nothing to check, the layer can be deleted.
            bool can_delete = true;

            if( objects.Count > 0 )
                {
                foreach( MClayer mlay in MClayerlist.Values )
                    {
                    // Only other non-system layers not waiting for deletion are checked for use of
                    // the points in objects.
                    if( mlay.system == false &&
                        layerID != mlay.ID &&
                        mlay.DeleteWaiting == false )
                        {
                        int ix = 0;

                        for( ix = 0; ix < mlay.lines.Count; ix++ )
                            {
                            MCline mcline = mlay.lines[ix];

                            // A line on another layer that starts or ends at one of the points
                            // blocks the deletion.
                            if( objects.ContainsKey( mcline.from ) ||
                                objects.ContainsKey( mcline.topt ) )
                                {
                                can_delete = false;
                                break;
                                }
                            }

                        for( ix = 0; ix < mlay.arcs.Count; ix++ )
                            {
                            MCarc mcarc = mlay.arcs[ix];

                            // Likewise an arc using one of the points as end or centre.
                            if( objects.ContainsKey( mcarc.from ) ||
                                objects.ContainsKey( mcarc.topt ) ||
                                objects.ContainsKey( mcarc.centre ) )
                                {
                                can_delete = false;
                                break;
                                }
                            }
                        }

                    if( !can_delete )
                        {
                        break;
                        }
                    }
                }

            return can_delete;
            }


        /// <summary>
        /// Definition for Point 0 used at a later pt when available
        /// </summary>
        /// <param name="next">Point Number</param>
        public void SetNextPointNo( uint next )
            {
            NextPoint = next;
            }

        /// <summary>
        /// Returns the Next PointNumber Available for inserting points.
        /// Uses 0 if it is not set.
        /// </summary>
        public uint GetNextPointNo()
            {
            return GetNextPointNo( false );
            }

        /// <summary>
        /// Returns the Next PointNumber Available for inserting points
        /// </summary>
        /// <param name="inc">Increment the Next PointNumber</param>
        /// <returns>PointNumber for next Point</returns>
        public uint GetNextPointNo( bool inc )
            {
            // Returns the value before any increment: with NextPoint 100, GetNextPointNo(true)
            // returns 100 and leaves 101.
            uint retvar = NextPoint;

            if( inc )
                {
                NextPoint++;
                }

            return retvar;
            }

        /// <summary>
        /// Determines the highest point number in the collection of points
        /// If no points are in the collect, then it returns 0
        /// </summary>
        /// <returns>The highest point number in the collection</returns>
        public uint GetHighestPointNo()
            {
            // Returns 0 for an empty table.
            uint highpoint = 0;

            foreach( uint pts in MCpointlist.Keys )
                {
                if( pts > highpoint )
                    {
                    highpoint = pts;
                    }
                }

            return highpoint;
            }

        public uint GetNextAvailablePointNo( bool reset )
            {
            uint retvar = 0;

            if( reset )
                {
                // With reset the settings' lowest point number is reset before the search.
                PgmSet.ResetLowestPointNumber();
                }

            retvar = GetNextAvailablePointNo();

            return retvar;
            }

        public uint GetNextAvailablePointNo()
            {
            uint retvar = 0;

            // Starts from the settings' first point number and steps until a number is not in the
            // table: with first 1 and points 1, 2, 3 present, the result is 4.
            PgmSet.SetFirstPointNumber();

            while( true )
                {
                retvar = PgmSet.NextPointNumber;

                //exit the inner loop
                if( !MCpointlist.ContainsKey( retvar ) )
                    {
                    break;
                    }
                else
                    {
                    PgmSet.SetNextPointNumber();
                    }
                }


            return retvar;
            }

        public uint SetNextAvailablePointNo( uint nextptno )
            {
            uint retvar = 0;

            // 0 asks for the default search from the first point number.
            if( nextptno == 0 )
                {
                retvar = GetNextAvailablePointNo();
                }
            else
                {
                // Otherwise the search starts at the given number: 500 with 500 and 501 taken
                // gives 502, which is also left in the settings as NextPointNumber.
                PgmSet.SetNextPointNumber( nextptno );

                while( MCpointlist.ContainsKey( PgmSet.NextPointNumber ) )
                    {
                    PgmSet.SetNextPointNumber();
                    }

                retvar = PgmSet.NextPointNumber;
                }


            

            return retvar;
            }


        public MCfilept GetMCPointByCode( string code )
            {
            // First point in table order whose code matches exactly, with case; null when none.
            foreach( MCfilept pt in MCpointlist.Values )
                {
                if( pt.code == code )
                    {
                    return pt;
                    }
                }

            return null;
            }

        /// <summary>
        /// Get Multiple Members of Filepont:  Testing to see if they are in the database returning null if one is missing
        /// </summary>
        /// <param name="data">point numbers</param>
        /// <returns>The points, else null</returns>
        public MCfilept[] GetFilePointsValidOnly( uint[] data )
            {
            // Entries that are 0 are skipped and left null; the array is returned only when every
            // nonzero number exists and is valid and at least one is nonzero. {5, 0, 7} with both
            // valid returns an array with a null middle; {0, 0} and {5, 9} with 9 missing return
            // null.
            MCfilept[] retvar = new MCfilept[data.Length];

            // Allow zero length points ie: from is 0 or to is 0

            int ix = 0;
            int count = 0;
            int cntValid = 0;

            // We must have  All valid points for valid result

            foreach( uint ptNo in data )
                {
                if( ptNo != 0 )
                    {
                    count++;

                    if( this.MCpointlist.ContainsKey( ptNo ) )
                        {
                        retvar[ix] = this.MCpointlist[ptNo];

                        if( retvar[ix].IsValid() )
                            {
                            cntValid++;
                            }
                        }
                    else
                        {
                        retvar[ix] = null; //point does not exist, may return nothing
                        }
                    }

                ix++;
                }

            if( cntValid == count && cntValid != 0 )
                {
                return retvar;
                }

            return null;
            }

        public MCfilept GetFilePoint( uint data )
            {
            if( this.MCpointlist.ContainsKey( data ) )
                {
                return this.MCpointlist[data];
                }

            return null;
            }


        public bool IsSmallJob()
            {
            if( this.MCpointlist == null )
                {
                return true;
                }

            // Under 500 points counts as small; a missing table does too.
            return ( this.MCpointlist.Count < 500 ); //chosen so that we cache NS and unit union for the MC
            }

        public uint[] FindNearestMCPoints( double e, double n, bool visible, int count )
            {
            if( count > 0 )
                {
                // The result array is also the exclusion list, so each search skips points already
                // found; its unfilled zero slots exclude point number 0 as well.
                uint[] ptNos = new uint[count];

                for( int i = 0; i < count; i++ )
                    {
                    // Returns the nearest, second nearest and so on; a 0 means no further point,
                    // and the remaining slots stay 0.
                    ptNos[i] = FindNearestMCPoint( e, n, visible, ptNos );

                    if( ptNos[i] == 0 )
                        {
                        break;
                        }
                    }

                return ptNos;
                }

            return null;
            }

        /// <summary>
        /// Finds the nearest MCD Point to the specified eastings and northings coordinate
        /// </summary>
        /// <param name="e">Eastings Coordinate</param>
        /// <param name="n">Northings Coordinate</param>
        /// <param name="visible">Test Visible Only Points</param>
        /// <param name="exclusions">Do Not Find these points</param>
        /// <returns>The Point Number of the nearest point. 0 if an error occurs</returns>
        public uint FindNearestMCPoint( double e, double n, bool visible, uint[] exclusions )
            {
            uint retpt = 0;
            // Points farther than this starting distance are never returned.
            double mindist = 999999999.0;
            double mindist1 = 0.0;
            double polang = 0.0;
            bool ptok = false;

            foreach( MCfilept pt in MCpointlist.Values )
                {
                // visible false includes hidden points.
                if( pt.visible || !visible )
                    {
                    SurveyMaths.polar( pt.east - e, pt.north - n, ref polang, ref mindist1 );

                    // Strictly closer only, so of two equally near points the first in table order
                    // wins; an excluded point does not lower the minimum.
                    if( mindist1 < mindist )
                        {
                        ptok = true;

                        //Test for exclusions
                        if( exclusions != null && exclusions.Length > 0 )
                            {
                            for( int i = 0; i < exclusions.Length; i++ )
                                {
                                if( pt.ptno == exclusions[i] )
                                    {
                                    ptok = false;
                                    break;
                                    }
                                }
                            }

                        if( ptok )
                            {
                            retpt = pt.ptno;
                            mindist = mindist1;
                            }
                        }
                    }
                }


            return retpt;
            }


        /// <summary>
        /// Given a 3d point return the MCPoint if it exists
        /// </summary>
        /// <param name="deltaIn">User Specified 3d precision, else use default of 0.00099</param>
        /// <param name="e">Easting</param>
        /// <param name="n">Northing</param>
        /// <param name="h">Height</param>
        /// <param name="visible">Visible points only</param>
        /// <returns>Point No on Success</returns>
        public uint FindMCPoint(
          PointDuplicates deltaIn,
          double e,
          double n,
          double h,
          bool visible )
            {
            // Default tolerance per axis when no duplicate settings are given.
            double deltaEast = 0.00099;
            double deltaNorth = 0.00099;
            double deltaHeight = 0.00099;

            if( deltaIn != null )
                {
                deltaEast = deltaIn.DeltaEast;
                deltaNorth = deltaIn.DeltaNorth;
                deltaHeight = deltaIn.DeltaHeight;
                }


            uint point_no = 0;
            string tipInfo = "(3d)";

            foreach( MCfilept pt in MCpointlist.Values )
                {
                if( pt.visible || !visible )
                    {
                    if( SurveyMaths.isequal( pt.east, e, deltaEast ) &&
                        SurveyMaths.isequal( pt.north, n, deltaNorth ) )
                        {
                        // Height is compared only when the stored point has a valid height; a
                        // point without one matches any h.
                        if( !pt.IsHeightValid( PgmSet.NULLHeightWorld ) ||
                            SurveyMaths.isequal( h, pt.height, deltaHeight ) )
                            {
                            point_no = pt.ptno;

                            // Without deltaIn the first match is returned; with it, the match is
                            // also recorded as "(3d)" or "(2d)" through
                            // SetDuplicateCoordinateType. This overload does not skip internal-use
                            // points.
                            if( deltaIn == null )
                                {
                                break;
                                }
                            else
                                {
                                if( !pt.IsHeightValid( PgmSet.NULLHeightWorld ) )
                                    {
                                    tipInfo = "(2d)";
                                    }

                                deltaIn.SetDuplicateCoordinateType( point_no, tipInfo );
                                break;
                                }
                            }
                        }
                    }
                }

            return point_no;
            }



        public uint FindFirstMCPoint( string code, bool visible )
            {
            uint foundpt = 0;

            foreach( MCfilept pt in MCpointlist.Values )
                {
                if( pt.visible || !visible )
                    {
                    // Code compared ignoring case; the first visible (or any) match in table
                    // order.
                    if( string.Compare( code, pt.code, true ) == 0 )
                        {
                        foundpt = pt.ptno;
                        break;
                        }
                    }
                }

            return foundpt;
            }


        /// <summary>
        /// Get the 2d Internal Use Point via easting and northing
        /// </summary>
        /// <param name="e">The Eastings</param>
        /// <param name="n">The Northings</param>
        /// <returns></returns>
        public uint FindMCPointInternal( double e, double n )
            {
            double deltaLinear = 0.00099;
            double delta = 0.00099;

            uint pt = 0;

            foreach( MCfilept mcpt in MCpointlist.Values )
                {
                // Only internal-use points are searched, with a fixed tolerance on both axes.
                if( mcpt.InternalUseOnly )
                    {
                    if( SurveyMaths.isequal( mcpt.east, e, deltaLinear ) &&
                        SurveyMaths.isequal( mcpt.north, n, delta ) )
                        {
                        pt = mcpt.ptno;
                        break;
                        }
                    }
                }

            return pt;
            }


        /// <summary>
        /// Get the 2d MC POint via easting and northing
        /// </summary>
        /// <param name="pt">The Coordinate</param>
        /// <returns></returns>
        public uint FindMCPoint( JaltaRa.PointD pt )
            {
            // Searches all points, hidden ones included, with the default tolerance.
            return FindMCPoint( null, pt.X, pt.Y, false );
            }

        public uint FindMCPoint( double e, double n )
            {
            return FindMCPoint( null, e, n, false );
            }

        /// <summary>
        /// Get the First 2d MC Point via easting and northing
        /// </summary>
        /// <param name="deltaIn">The Type of delta Vertices Offset</param>
        /// <param name="e">The Eastings</param>
        /// <param name="n">The Northings</param>
        /// <param name="visibleOnlyFind">Visible points only</param>
        /// <returns></returns>
        public uint FindMCPoint( PointDuplicates deltaIn, double e, double n, bool visibleOnlyFind )
            {
            double deltaEast = 0.00099;
            double deltaNorth = 0.00099;

            if( deltaIn != null )
                {
                deltaEast = deltaIn.DeltaEast;
                deltaNorth = deltaIn.DeltaNorth;
                }


            uint ptFound = 0;

            foreach( MCfilept pt in MCpointlist.Values )
                {
                if( pt.visible || !visibleOnlyFind )
                    {
                    // Internal-use points are never returned by this overload.
                    if( !pt.InternalUseOnly &&
                        SurveyMaths.isequal( pt.east, e, deltaEast ) &&
                        SurveyMaths.isequal( pt.north, n, deltaNorth ) )
                        {
                        ptFound = pt.ptno;

                        if( deltaIn == null )
                            {
                            break;
                            }
                        else
                            {
                            // The tip reads "(3d)" when the found point has a valid height, "(2d)"
                            // otherwise.
                            string tipInfor = "(2d)";

                            //we want 3d at the front of the tip
                            if( pt.IsHeightValid( PgmSet.NULLHeightWorld ) )
                                {
                                tipInfor = "(3d)";
                                }

                            //set the generic tool tip
                            deltaIn.SetDuplicateCoordinateType( ptFound, tipInfor );
                            break;
                            }
                        }
                    }
                }

            return ptFound;
            }

        /// <summary>
        /// Given an Analytic, test to see if a point exists, else add it
        /// </summary>
        /// <param name="pnt">Analytic Point</param>
        /// <param name="lay">MCD Layer</param>
        /// <param name="metric">If Metric</param>
        /// <param name="offset">Insert offset of the point</param>
        /// <param name="defaultCode">Code used when the point has none</param>
        /// <returns>Point Number of the point added or found</returns>
        public uint FindAddMCPoint(
          AnaliticalPoint pnt,
          MClayer lay,
          bool metric,
          AnaliticalInsert offset,
          string defaultCode )
            {
            uint ptno = 0;
            double px = pnt.x;
            double py = pnt.y;
            double pz = pnt.z;

            // Points without their own code take the caller's default.
            string code = String.IsNullOrEmpty( pnt.Code ) ? defaultCode : pnt.Code;


            // Points inside a block insert are scaled, rotated and moved by the insert first.
            if( offset != null )
                {
                OffsetScaleRotate( offset, ref px, ref py, ref pz );
                }


            // Imperial drawings are converted to internal distance units.
            if( !metric )
                {
                px = PgmSet.ConvertDXFDistance( px, metric );
                py = PgmSet.ConvertDXFDistance( py, metric );
                pz = PgmSet.ConvertDXFDistance( pz, metric );
                }


            bool cont3D = pnt.Contour;

            // With the tool setting on, a DXF height of zero counts as no height and the point is
            // not a 3D contour point; AS5 imports are not affected since DXFData is null for them.
            if( PgmSet.GetToolSettings.DXFZeroNullHeight &&
                this.DXFData != null )
                {
                if( SurveyMaths.iszero( pz ) )
                    {
                    pz = PgmSet.NULLHeightWorld;
                    cont3D = false;
                    }
                }


            // A point at the null height is never treated as a 3D contour point.
            if( cont3D && SurveyMaths.isequal( pz, PgmSet.NULLHeightWorld ) )
                {
                cont3D = false;
                }

            string key2d = "";
            string key3d = "";

            if( cont3D )
                {
                // Coordinates are formatted to three decimals with zero padding, so points equal
                // to 0.001 share a key: (1234.5, 678.25, 10) gives
                // "000001234.500000000678.250000010.000".
                key3d = string.Format( "{0:000000000.000}{1:000000000.000}{2:000000.000}", px, py, pz );

                if( this.PointList3D.ContainsKey( key3d ) )
                    {
                    ptno = this.PointList3D[key3d];
                    }
                }

            // 3D points not found by their 3D key, and all 2D points, are looked up by plan
            // position only.
            if( ptno == 0 )
                {
                key2d = string.Format( "{0:000000000.000}{1:000000000.000}", px, py );

                if( this.PointList2D.ContainsKey( key2d ) )
                    {
                    ptno = this.PointList2D[key2d];
                    }

                //only add the key and point to 3d if it was changed in value
                //from the last time we found this point 
                if( ptno != 0 & cont3D )
                    {
                    // A 3D point found by its plan position gets its 3D key registered, and the
                    // existing point takes this height and is flagged as contour.
                    this.PointList3D.Add( key3d, ptno );

                    MCfilept ownerPt = GetFilePoint( ptno );

                    if( ownerPt != null )
                        {
                        ownerPt.SetCont( true );

                        ownerPt.height = (float)pz;
                        }
                    }
                }


            UInt32 tempo = 0;
            double apt_point_no;

            // A numeric ID on the shape gives a fixed point number; "102.0" gives 102.
            if( pnt.CommonData != null && !String.IsNullOrEmpty( pnt.CommonData.ID ) )
                {

                // Non-numeric IDs leave tempo at 0, so a number is taken from the counter.
                if( double.TryParse( pnt.CommonData.ID, out apt_point_no ) )
                    {
                    tempo = (UInt32)apt_point_no;
                    }
                }


            // A point is added when none was found, and also when the shape carries its own
            // number, even if a point at this position exists.
            if( ptno == 0 || tempo != 0 ) //or it is an iterative add
                {
                bool addNewPt = ( ptno == 0 );

                // AddMCPoint writes the number it used back into tempo; it returns 0 when that
                // number is already in use.
                long newKey = this.AddMCPoint(
                    ref tempo, lay,
                    px, py, (float)pz,
                    cont3D,
                    0, code );

                ptno = tempo;

                //if added new point then add index list
                //or it is an iterative add
                if( addNewPt && newKey > 0 && tempo != 0 )
                    {
                    // Coordinate keys are registered only for a point that is really new, so later
                    // shapes at the same position reuse it.
                    if( cont3D )
                        {
                        this.PointList3D.Add( key3d, tempo );
                        }

                    this.PointList2D.Add( key2d, tempo );
                    }
                }

            return ptno;
            }


        /// <summary>
        /// Add a Point to MCD file
        /// </summary>
        /// <param name="pointNo">Point Number Out Value - Set to 0 to use the Default</param>
        /// <param name="lay"></param>
        /// <param name="px"></param>
        /// <param name="py"></param>
        /// <param name="pz"></param>
        /// <param name="cont3D"></param>
        /// <param name="symix"></param>
        /// <returns></returns>
        public long AddMCPoint(
          ref UInt32 pointNo,
          MClayer lay,
          double px,
          double py,
          float pz,
          bool cont3D,
          int symix,
          string code )
            {
            long retval = 0;

            MCfilept vspt = MCfilept.CreateMCfilept(
                IsUndoRedo, px, py, pz, cont3D, 0, code );

            // The counter always advances, even when the caller supplies a number: with NextPoint
            // 10 and pointNo 250 the point is 250 and NextPoint becomes 11.
            uint ptno = this.GetNextPointNo( true );
            // A nonzero pointNo is used as given; 0 takes the counter value and reports it back
            // through pointNo.
            if( pointNo > 0 )
                {
                vspt.ptno = ptno = pointNo;
                }
            else
                {
                vspt.ptno = pointNo = ptno; //new point
                }

            // Points made on a layer that is not a user layer are internal-use only, which the 2D
            // FindMCPoint skips.
            if( !MC_Constants.IsValidUserLayer( lay.name ) )
                {
                vspt.InternalUseOnly = true;
                }


            // test for duplicates added during job (i.e. no check made for duplicates)
            if( this.MCpointlist.ContainsKey( vspt.ptno ) )
                {
                // A number already in the table is not replaced: a message shows the number and
                // coordinates, and 0 is returned.
                MessageBox.Show( string.Format(
                    Base.Platform.GetString( "mc.Error.Import.Point.Text" ),
                    ptno, px, py ) );

                retval = 0;
                }
            else
                {
                // The point goes into the table and a reference with a fresh ID goes into the
                // layer; that ID is returned.
                this.MCpointlist.Add( ptno, vspt );

                //keep link to point from drawing
                MCpoint p = MCpoint.CreateMCpoint( IsUndoRedo, ptno, NextId() );

                lay.points.Add( p );
                retval = p.ID;
                }

            return retval;
            }


        /// <summary>
        /// Get Point Coordinates by point no
        /// </summary>
        /// <param name="data">The point number</param>
        /// <param name="vector">Receives the eastings and northings</param>
        /// <returns>If Point Exists and Valid</returns>
        public bool GetMCPointCoordinates( uint data, JaltaRa.PointD vector )
            {
            // Point 0 is always reported as missing here.
            if( data > 0 )
                {
                MCfilept filept = GetFilePoint( data );

                if( filept != null )
                    {
                    if( filept.IsValid() )
                        {
                        vector.X = filept.east;
                        vector.Y = filept.north;

                        return true;
                        }
                    }
                }


            return false;
            }

        /// <summary>
        /// Get Point Coordinates by point no (ref)
        /// </summary>
        /// <param name="data">The point number</param>
        /// <param name="east">Eastings</param>
        /// <param name="north">Northings</param>
        /// <returns>If Point Exists and Valid</returns>
        public bool GetMCPointCoordinates( uint data, ref double east, ref double north )
            {
            // Unlike the overload above, point 0 is looked up like any other.
            MCfilept filept = GetFilePoint( data );

            if( filept != null )
                {
                if( filept.IsValid() )
                    {
                    east = filept.east;
                    north = filept.north;

                    return true;
                    }
                }

            return false;
            }


        /// <param name="frpt">The Frominto Point to be Filled</param>
        /// <param name="topt">The Toinfo Point to be Filled</param>
        /// <returns>Amount of Points returned.  0 is none found or invalid</returns>
        public int GetMCPointVertices(
          uint[] ptNos,
          ref MCfilept frpt, ref MCfilept topt )
            {
            int numPts = 0;

            if( ptNos != null )
                {
                // ptNos needs at least two entries; the count says how many are valid, and each
                // ref is null when its point is missing, so callers check the refs to know which.
                frpt = GetFilePoint( ptNos[0] );

                if( frpt != null )
                    {
                    if( frpt.IsValid() )
                        {
                        numPts++;
                        }
                    }


                topt = GetFilePoint( ptNos[1] );

                if( topt != null )
                    {
                    if( topt.IsValid() )
                        {
                        numPts++;
                        }
                    }
                }

            return numPts;
            }

        /// <param name="frpt">The Frominto Point to be Filled</param>
        /// <param name="topt">The Toinfo Point to be Filled</param>
        /// <param name="cept">The Center Point to be Filled</param>
        /// <returns>Amount of Points returned.  0 is none found or invalid</returns>
        public int GetMCPointVertices(
          uint[] ptNos,
          ref MCfilept frpt, ref MCfilept topt, ref MCfilept cept )
            {
            int numPts = 0;

            if( ptNos != null )
                {
                // Same as above with a centre point; ptNos needs at least three entries.
                frpt = GetFilePoint( ptNos[0] );

                if( frpt != null )
                    {
                    if( frpt.IsValid() )
                        {
                        numPts++;
                        }
                    }


                topt = GetFilePoint( ptNos[1] );

                if( topt != null )
                    {
                    if( topt.IsValid() )
                        {
                        numPts++;
                        }
                    }


                cept = GetFilePoint( ptNos[2] );

                if( cept != null )
                    {
                    if( cept.IsValid() )
                        {
                        numPts++;
                        }
                    }
                }

            return numPts;
            }


        /// <param name="pt">The Point to be Filled</param>
        /// <param name="frpt">The Frominto Point to be Filled</param>
        /// <param name="topt">The Toinfo Point to be Filled</param>
        /// <param name="cept">The Center Point to be Filled</param>
        /// <returns>Amount of Points returned.  0 is none found or invalid</returns>
        public int GetMCPointVertices(
          uint[] ptNos,
          ref MCfilept pt,
          ref MCfilept frpt,
          ref MCfilept topt,
          ref MCfilept cept )
            {
            int numPts = 0;

            if( ptNos != null )
                {
                // Same with a fourth point at the front; ptNos needs at least four entries.
                pt = GetFilePoint( ptNos[0] );

                if( pt != null )
                    {
                    if( pt.IsValid() )
                        {
                        numPts++;
                        }
                    }


                frpt = GetFilePoint( ptNos[1] );

                if( frpt != null )
                    {
                    if( frpt.IsValid() )
                        {
                        numPts++;
                        }
                    }


                topt = GetFilePoint( ptNos[2] );

                if( topt != null )
                    {
                    if( topt.IsValid() )
                        {
                        numPts++;
                        }
                    }


                cept = GetFilePoint( ptNos[3] );

                if( cept != null )
                    {
                    if( cept.IsValid() )
                        {
                        numPts++;
                        }
                    }
                }

            return numPts;
            }


        /// <summary>
        /// IEnumerator Version of the point list
        /// </summary>
        public IEnumerator GetMCPointEnum()
            {
            IEnumerator retvar = MCpointlist.Values.GetEnumerator();
            // Reset leaves the enumerator before the first value, in the point list's key order.
            retvar.Reset();

            return retvar;
            }


        /// <summary>
        /// Used by FindNearestMCPoints.cs if this single method is required elsewhere
        /// review code as it thinks that there are many elements in the array, when there
        /// is only one, 
        /// </summary>
        /// <param name="ix"></param>
        /// <returns></returns>
        public MCfilept GetMCPointByIndex( int ix )
            {
            MCfilept retvar = null;

            // Walks the values in table order, so each call costs up to ix steps; a negative ix
            // returns null.
            if( MCpointlist.Values.Count > ix )
                {
                // Walks the values in order and returns the one at the index.
                int i = 0;

                foreach( MCfilept pt in MCpointlist.Values )
                    {
                    if( i++ == ix )
                        {
                        retvar = pt;
                        break;
                        }
                    }
                }

            return retvar;
            }

        public bool IsMCPoint( string data )
            {
            UInt32 udata = 0;

            // Text that is not an unsigned 32-bit number is not a point; "0012" is read as 12.
            if( UInt32.TryParse( data, out udata ) )
                {
                return IsMCPoint( udata );
                }

            return false;
            }

        /// <summary>
        /// Determine whether the point number data member provided is a valid MCPoint
        /// </summary>
        /// <param name="data">Point Number</param>
        /// <returns>indicating whether the point number exists</returns>
        public bool IsMCPoint( UInt32 data )
            {
            return ( this.GetFilePoint( data ) != null );
            }


        /// <summary>
        /// Get the Points that are not owned by any layer
        /// </summary>
        /// <param name="pointNos">Create Set of Sorted Points</param>
        public void GetLostPoints( SortedList pointNos )
            {
            foreach( MCfilept pt in this.MCpointlist.Values )
                {
                // Uses ValidOwner as last set by VerifyPoints.
                if( !pt.ValidOwner )
                    {
                    if( !pointNos.ContainsKey( pt.ptno ) )
                        {
                        // Keys are added as uint, and a SortedList needs all its keys to be of one
                        // comparable type, so callers must not mix key types in pointNos.
                        pointNos.Add( pt.ptno, true );
                        }
                    }
                }
            }

        public void GetHighestPointNo( ref uint highpoint )
            {
            // A starting value of 0 is raised to 1, so an empty table returns 1; a higher starting
            // value is kept unless a point exceeds it.
            if( highpoint == 0 )
                {
                highpoint = 1;
                }
            
            foreach( MCfilept pt in this.MCpointlist.Values )
                {
                if( pt.ptno > highpoint )
                    {
                    highpoint = pt.ptno;
                    }
                }
            }


        /// <summary>
        /// Clear all point codes that reference the index passed in
        /// </summary>
        /// <param name="symix"></param>
        /// <returns>The Count of points cleared</returns>
        public int ClearPointSymbols( int symix )
            {
            int count = 0;

            // Points store a 1-based symbol index in circle; symix is 0-based, so symix 2 clears
            // points whose circle is 3.
            int ix = symix + 1;

            foreach( MCfilept pt in this.MCpointlist.Values )
                {
                if( pt.circle == ix )
                    {
                    pt.circle = 0;
                    count++;
                    }
                }

            return count;
            }


        /// <summary>
        /// Save a point in the MCD point list.
        /// Determines Prospective Point Number
        /// Adds or replaces the Point
        /// Updates the extents
        /// </summary>
        /// <param name="pnt">Point Number of the point to be saved</param>
        /// <param name="data">Point to be stored</param>
        /// <returns>point number being saved</returns>
        public uint SaveMCPoint( UInt32 pnt, MCfilept data )
            {
            // 0 asks for the next free number.
            if( pnt == 0 )
                {
                pnt = this.GetNextAvailablePointNo();
                }

            // Override the data's point number with out new point number
            if( data != null )
                {
                data.ptno = pnt;

                //input the data into the collection
                if( MCpointlist != null )
                    {
                    // An existing point at that number is replaced.
                    if( this.MCpointlist.ContainsKey( pnt ) )
                        {
                        this.MCpointlist[pnt] = data;
                        }
                    else
                        {
                        this.MCpointlist.Add( pnt, data );
                        }

                    // The header extents are widened to take the point; they are never shrunk
                    // here.
                    MChead.CheckExtents( data.east, data.north );
                    }
                }

            return pnt; // primary key, i.e pointNo
            }


        /// <summary>
        /// Determine if a point is on a line or an arc
        /// </summary>
        /// <param name="x">Easting Coordinate</param>
        /// <param name="y">Northing Coordinate</param>
        /// <param name="worldPoint">The Closest Point.  Usefull for AddWork</param>
        /// <param name="offsetAllowed">Tolerance Distance to test against</param>
        /// <param name="startPoint">First Point if doing an AddWork Line, else Null</param>
        /// <param name="orthoBrg">Ortho Bearing of StartPoint if an ortho line is required</param>
        /// <param name="coords">Points of the found shape, else Null</param>
        public int IsPointOnLineOrArc(
          double x,
          double y,
          ref PointD worldPoint,
          float offsetAllowed,
          PointD startPoint,
          double orthoBrg,
          PointD[] coords )
            {
            int test = 0;  //0 = not on a shape, 1 = on a line, 2 = on an arc, 3 = on an extended line
            // Goes in as the ortho bearing for the arc test, with -1 for none.
            double tan_brg = orthoBrg;
            // Arcs come first, then lines, then extended lines; the first test that hits decides
            // the result.
            bool on_a_shape = IsOnArcEdge(
                x,
                y,
                worldPoint,
                offsetAllowed,
                ref tan_brg,
                false,
                true,
                startPoint,
                coords );

            if( on_a_shape )
                {
                test = 2;
                }
            else
                {
                MCfilept[] fromTo = null;

                // The line's end points are collected only when a start point or coords will need
                // them.
                if( startPoint != null || coords != null )
                    {
                    fromTo = new MCfilept[2];
                    }


                // Plain line test, with the ortho bearing applied to worldPoint.
                on_a_shape = IsPointOnLine( x, y, offsetAllowed, ref worldPoint,
                    false, fromTo, orthoBrg ); // must send extendline to false and not close line
                if( on_a_shape )
                    {
                    test = 1;
                    }
                else
                    {
                    // Extended line test, without an ortho bearing.
                    on_a_shape = IsPointOnLine( x, y, offsetAllowed, ref worldPoint,
                        true, fromTo, -1 ); // extendline must be true

                    if( on_a_shape )
                        {
                        test = 3;
                        }
                    }


                if( test == 1 || test == 3 )
                    {
                    // The found line's ends are handed back through coords.
                    if( coords != null && fromTo != null )
                        {
                        coords[0] = fromTo[0].GetPointD();
                        coords[1] = fromTo[1].GetPointD();
                        }
                    }

                //snap to the foot of the perpendicular from the start point when close enough
                if( on_a_shape && startPoint != null && SurveyMaths.isequal( orthoBrg, -1.0 ) )
                    {
                    // With a start point and no ortho bearing, the foot of the perpendicular from
                    // the start point to the found line is computed; fromTo is set here because
                    // startPoint is not null.
                    double offset_perp = 0.0;
                    double offset_foot = 0.0;
                    double ltdrp_z = 0.0;

                    // perpoffs gives the perpendicular offset and the line's bearing for the
                    // traverse below.
                    SurveyMaths.perpoffs(
                        startPoint.X, startPoint.Y,
                        fromTo[0].east, fromTo[0].north,
                        fromTo[1].east, fromTo[1].north,
                        ref offset_perp, ref offset_foot, ref ltdrp_z );

                    PointD footPoint = new PointD( fromTo[0].east, fromTo[0].north );
                    SurveyMaths.traverse( ltdrp_z, offset_perp, footPoint );

                    // The cursor point snaps to the foot only when within the tolerance of it.
                    if( SurveyMaths.islessthan( footPoint.Length( worldPoint ), offsetAllowed ) )
                        {
                        worldPoint.Copy( footPoint );
                        }
                    }
                }

            return test;
            }

        /// <summary>
        /// Get the arc that a point is on. The point must be within the bounds
        /// of an arc; otherwise it returns null
        /// </summary>
        /// <param name="x">easting</param>
        /// <param name="y">northing</param>
        /// <returns>from, to and centre points, else null</returns>
        public MCfilept[] GetArcFromPointOnEdge( double x, double y )
            {
            MCfilept[] arc_data = null;

            double xx = 0.0;
            double yy = 0.0;

            // System layers are skipped; the first arc the point lies on, with zero tolerance,
            // wins, and arcs with a missing point are ignored.
            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                // Don't need system layers
                if( mclayer.system == false )
                    {
                    for( int i = 0; i < mclayer.arcs.Count; i++ )
                        {
                        MCarc mcarc = mclayer.arcs[i];
                        MCfilept frpt = this.GetFilePoint( mcarc.from );
                        MCfilept topt = this.GetFilePoint( mcarc.topt );
                        MCfilept cept = this.GetFilePoint( mcarc.centre );

                        if( frpt != null && topt != null && cept != null )
                            {
                            // Returns from, to and centre of the first arc found.
                            if( SurveyMaths.IsPointOnArc(
                                frpt.GetPointD(),
                                topt.GetPointD(),
                                cept.GetPointD(),
                                x, y, 0.0, ref xx, ref yy ) )
                                {
                                arc_data = new MCfilept[3] { frpt, topt, cept };

                                return arc_data;
                                }
                            } // end of if non null points
                        } // end of for loop
                    }
                }

            return null;
            }


        /// <summary>
        /// Test for a point on the edge of an arc
        /// </summary>
        /// <param name="x">Current pointer position</param>
        /// <param name="y">Current pointer position</param>
        /// <param name="worldPoint">Closest point on the plane</param>
        /// <param name="offsetAllowed">Tolerance</param>
        /// <param name="tangentOrOrthoBearing">Ortho bearing in, or tangent bearing out</param>
        /// <param name="calcTangent">Calculate the tangent bearing</param>
        /// <param name="IsStartPoint">Is the start point</param>
        /// <param name="firstPoint">First point of the work</param>
        /// <returns></returns>
        public bool IsOnArcEdge(
          double x,
          double y,
          PointD worldPoint,
          double offsetAllowed,
          ref double tangentOrOrthoBearing,
          bool calcTangent,
          bool IsStartPoint,
          PointD firstPoint )
            {
            // Same test without handing back the arc's points.
            return IsOnArcEdge(
                x,
                y,
                worldPoint,
                offsetAllowed,
                ref tangentOrOrthoBearing,
                calcTangent,
                IsStartPoint,
                firstPoint,
                null );
            }

        /// <summary>
        /// Test for a point on the edge of an arc
        /// </summary>
        /// <param name="x">Current pointer position</param>
        /// <param name="y">Current pointer position</param>
        /// <param name="worldPoint">Closest point on the plane</param>
        /// <param name="offsetAllowed">Tolerance</param>
        /// <param name="tangentOrOrthoBearing">Ortho bearing in, or tangent bearing out</param>
        /// <param name="calcTangent">Calculate the tangent bearing</param>
        /// <param name="IsStartPoint">Is the start point</param>
        /// <param name="firstPoint">First point of the work</param>
        /// <param name="coords">Array of control point coordinates for the found arc</param>
        /// <returns></returns>
        public bool IsOnArcEdge(
          double x,
          double y,
          PointD worldPoint,
          double offsetAllowed,
          ref double tangentOrOrthoBearing,
          bool calcTangent,
          bool IsStartPoint,
          PointD firstPoint,
          PointD[] coords )
            {
            double newx = 0.0;
            double newy = 0.0;

            // First arc on a non-system layer that the point lies on within the tolerance; arcs
            // with a missing point are skipped.
            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                if( mclayer.system == false )
                    {
                    for( int i = 0; i < mclayer.arcs.Count; i++ )
                        {
                        MCarc arc = mclayer.arcs[i];
                        MCfilept from = this.GetFilePoint( arc.from );
                        MCfilept topt = this.GetFilePoint( arc.topt );
                        MCfilept center = this.GetFilePoint( arc.centre );

                        if( from != null && topt != null && center != null )
                            {
                            // IsPointOnArc also gives the nearest point on the arc in newx and
                            // newy.
                            if( SurveyMaths.IsPointOnArc(
                                from.GetPointD(),
                                topt.GetPointD(),
                                center.GetPointD(),
                                x, y, offsetAllowed,
                                ref newx, ref newy ) )
                                {
                                // The arc's from, to and centre go back through coords when asked
                                // for.
                                if( coords != null )
                                    {
                                    coords[0] = from.GetPointD();
                                    coords[1] = topt.GetPointD();
                                    coords[2] = center.GetPointD();
                                    }

                                // worldPoint starts as the nearest point on the arc and may be
                                // moved below.
                                if( worldPoint != null )
                                    {
                                    worldPoint.Copy( newx, newy );
                                    
                                    // Ortho input: a line through firstPoint at the given bearing
                                    // is intersected with the arc's circle.
                                    if( !calcTangent && firstPoint != null && !SurveyMaths.isequal( tangentOrOrthoBearing, -1.0 ) )
                                        {
                                        //find intersection of arc and orthogonal
                                        double radius = SurveyMaths.distance( center.GetPointD(), from.GetPointD() );
                                        double x1 = 0, x2 = 0, y1 = 0, y2 = 0;

                                        // A nonzero result means there is at least one
                                        // intersection.
                                        int result = JaltaRa.SurveyMaths.arc_line_intersects( tangentOrOrthoBearing, radius, center.east, center.north, firstPoint.X, firstPoint.Y, ref x1, ref y1, ref x2, ref y2 );
                                        if( result != 0 )
                                            {
                                            // Of the two intersections, the one nearer firstPoint
                                            // is used.
                                            if( JaltaRa.SurveyMaths.distance( x1, y1, firstPoint.X, firstPoint.Y ) <
                                                JaltaRa.SurveyMaths.distance( x2, y2, firstPoint.X, firstPoint.Y ) )
                                                {
                                                worldPoint.Copy( x1, y1 );
                                                }
                                            else
                                                {
                                                worldPoint.Copy( x2, y2 );
                                                }
                                            }
                                        }

                                    // Tangent output: the bearing from the arc point to the
                                    // centre, turned by 90 degrees.
                                    if( calcTangent )
                                        {
                                        tangentOrOrthoBearing = SurveyMaths.degrees(
                                            SurveyMaths.bearing( newx, newy, center.east, center.north ) - 90 );


                                        // For a point other than the start, worldPoint moves to
                                        // the tangent point from firstPoint on the circle; this
                                        // branch needs firstPoint.
                                        if( !IsStartPoint )
                                            {
                                            //Check both ways around center and also move from previous point

                                            //calc deltas
                                            double radius = SurveyMaths.distance( center.GetPointD(), from.GetPointD() );
                                            // altRadius is the distance from firstPoint to the
                                            // centre.
                                            double altRadius = SurveyMaths.distance( center.GetPointD(), firstPoint );

                                            // Angle at the centre between firstPoint and the
                                            // tangent point: radius 10 and distance 20 give
                                            // acos(0.5) = 60 degrees.
                                            double dChord = SurveyMaths.radtodeg( System.Math.Acos( radius / altRadius ) );
                                            double interBrg = SurveyMaths.bearing( firstPoint.X, firstPoint.Y, center.east, center.north );

                                            JaltaRa.PointD newWorldPoint1 = new JaltaRa.PointD(center.east, center.north);
                                            JaltaRa.PointD newWorldPoint2 = new JaltaRa.PointD(center.east, center.north);

                                            // The two candidate tangent points lie on the circle
                                            // at dChord either side of interBrg.
                                            SurveyMaths.traverse(
                                                SurveyMaths.degrees( interBrg - dChord ),
                                                SurveyMaths.distance( center.GetPointD(), from.GetPointD() ),
                                                newWorldPoint1 );

                                            SurveyMaths.traverse(
                                                SurveyMaths.degrees( interBrg + dChord ),
                                                SurveyMaths.distance( center.GetPointD(), from.GetPointD() ),
                                                newWorldPoint2 );

                                            // The candidate nearer the arc point found above is
                                            // kept.
                                            if( SurveyMaths.distance( newWorldPoint1.X, newWorldPoint1.Y, newx, newy ) <
                                                SurveyMaths.distance( newWorldPoint2.X, newWorldPoint2.Y, newx, newy ) )
                                                {
                                                worldPoint.Copy( newWorldPoint1 );
                                                }
                                            else
                                                {
                                                worldPoint.Copy( newWorldPoint2 );
                                                }

                                            // A tangent point that falls outside the arc's span
                                            // makes the test fail.
                                            if( !SurveyMaths.IsPointOnArc( 
                                                from.GetPointD(),
                                                topt.GetPointD(), 
                                                center.GetPointD(), 
                                                worldPoint.X, 
                                                worldPoint.Y, 
                                                0, 
                                                ref newx, 
                                                ref newy ) )
                                                {
                                                return false;
                                                }
                                            }
                                        }
                                    }

                                return true;
                                }
                            }
                        }
                    }
                }

            return false;
            }



        /// <summary>
        /// Test for a Point on a line
        /// </summary>
        /// <param name="x">Cursor Position</param>
        /// <param name="y">Cursor Position</param>
        /// <param name="offsetAllowed">+- to check against</param>
        /// <param name="worldPoint">Closests Point to the Click</param>
        /// <param name="extendLine">Test against the extended line</param>
        /// <param name="pts">The Two 2D Point points involved in the line</param>
        /// <param name="orthoBrg">Ortho bearing, -1 for none</param>
        /// <returns>Found the Line or Not</returns>
        public bool IsPointOnLine(
          double x,
          double y,
          double offsetAllowed,
          ref PointD worldPoint,
          bool extendLine,
          MCfilept[] pts,
          double orthoBrg )
            {
            // First line on a non-system layer that the point lies on within the tolerance; lines
            // with a missing end are skipped.
            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                if( mclayer.system == false )
                    {
                    for( int i = 0; i < mclayer.lines.Count; i++ )
                        {
                        MCline mcline = mclayer.lines[i];
                        MCfilept from = this.GetFilePoint( mcline.from );
                        MCfilept topt = this.GetFilePoint( mcline.topt );

                        if( from != null && topt != null )
                            {
                            if( SurveyMaths.IsPointOnLine(
                                from.east, from.north,
                                topt.east, topt.north,
                                x, y, offsetAllowed,
                                extendLine ) )
                                {
                                if( worldPoint != null )
                                    {
                                    // Without an ortho bearing worldPoint becomes the foot of the
                                    // perpendicular from the cursor to the line.
                                    if( SurveyMaths.isequal( orthoBrg, -1.0 ) )
                                        {
                                        //Default Values
                                        double offset_perp = 0.0;
                                        double offset_foot = 0.0;
                                        double ltdrp_z = 0.0;
                                        
                                        // perpoffs gives the offset along the perpendicular and
                                        // the line's bearing; traversing from the line's start by
                                        // those values reaches the foot.
                                        SurveyMaths.perpoffs(
                                            x, y,
                                            from.east, from.north,
                                            topt.east, topt.north,
                                            ref offset_perp, ref offset_foot, ref ltdrp_z );

                                        worldPoint.Copy( from.east, from.north );
                                        SurveyMaths.traverse( ltdrp_z, offset_perp, worldPoint );
                                        }
                                    else
                                        {
                                        double ang1 = 0, ang2 = 0, dist1 = 0, dist2 = 0;

                                        // With an ortho bearing the incoming worldPoint is used:
                                        // the line bearing and the bearing and distance from the
                                        // line's start to worldPoint are taken.
                                        SurveyMaths.polar( from.east, from.north, topt.east, topt.north, ref ang1, ref dist1 );
                                        SurveyMaths.polar( from.east, from.north, worldPoint.X, worldPoint.Y, ref ang2, ref dist2 );

                                        //new width
                                        if( SurveyMaths.brgint(
                                            ang1, orthoBrg, ang2, dist2, ref dist1, ref dist2 ) != -1 )
                                            {
                                            // When brgint finds a crossing, worldPoint is placed
                                            // dist1 along the line's bearing from its start.
                                            double de = 0, dn = 0;

                                            SurveyMaths.coord( ang1, dist1, ref de, ref dn );

                                            worldPoint.Copy( from.east, from.north );
                                       
                                            worldPoint.X += de;
                                            worldPoint.Y += dn;
                                            }
                                        
                                        }
                                    }

                                // The line's two end points go back through pts when asked for.
                                if( pts != null )
                                    {
                                    pts[0] = from;
                                    pts[1] = topt;
                                    }

                                return true;
                                }
                            }
                        }
                    }
                }


            return false;
            }


        /// <summary>
        /// Test for Point on Line Edge and return the bearings
        /// </summary>
        /// <param name="x">Mouse Position</param>
        /// <param name="y">Mouse Position</param>
        /// <param name="worldPoint">Closest Point of the Mouse Click</param>
        /// <param name="offsetAllowed">Search Tolerance</param>
        /// <param name="extendTheLine">Indicates whether to test for the line by really extending it</param>
        /// <returns>Bearings of the lines found, else null</returns>
        public float[] IsOnLineEdge(
          double x, double y,
          PointD worldPoint,
          double offsetAllowed, bool extendTheLine )
            {
            // Unlike IsPointOnLine, every matching line counts: a cursor at a junction of two
            // lines returns two bearings.
            ArrayList al = new ArrayList();

            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                if( mclayer.system == false )
                    {
                    for( int ii = 0; ii < mclayer.lines.Count; ii++ )
                        {
                        MCline mcline = mclayer.lines[ii];
                        MCfilept from = this.GetFilePoint( mcline.from );
                        MCfilept topt = this.GetFilePoint( mcline.topt );

                        if( from != null && topt != null )
                            {
                            // The extended line is tested only when extendTheLine is true.
                            if( SurveyMaths.IsPointOnLine(
                                 from.east, from.north,
                                 topt.east, topt.north,
                                x, y,
                                offsetAllowed,
                                extendTheLine ) )
                                {
                                double ltdrp_bearing = SurveyMaths.bearing(
                                         from.east, from.north,
                                         topt.east, topt.north );


                                al.Add( ltdrp_bearing );
                                }
                            }
                        }
                    }
                }

            // Returns the bearings as floats, or null when no line matched.
            if( al.Count > 0 )
                {
                int ix = 0;
                float[] bearings = new float[al.Count];

                foreach( double v1 in al )
                    {
                    bearings[ix] = (float)( v1 );
                    ix++;
                    }

                return bearings;
                }


            return null;
            }


        public int VerifyPoints()
            {
            int cnt = 0;

            // Three passes: clear every ownership flag, mark points referenced from any layer's
            // point list, then count unmarked points with a nonzero number.
            foreach( MCfilept fl in MCpointlist.Values )
                {
                fl.ValidOwner = false;
                }


            // Only layer point lists count as owners; a point used only as a line or arc end is
            // counted as unowned.
            foreach( MClayer mcl in this.MClayerlist.Values )
                {
                for( int i = 0; i < mcl.points.Count; i++ )
                    {
                    MCpoint cpoint = mcl.points[i];

                    MCfilept fl = this.GetFilePoint( cpoint.ptno );

                    if( fl != null )
                        {
                        fl.ValidOwner = true;
                        }
                    }
                }


            // The count of unowned points is returned; RemoveLostPoints and GetLostPoints use the
            // flags set here.
            foreach( MCfilept fl in MCpointlist.Values )
                {
                if( fl.ptno != 0 && !fl.ValidOwner )
                    {
                    cnt++;
                    }
                }


            return cnt;
            }

        public void DeletePoint( UInt32 data )
            {
            // Removes only the table entry; layer references to the number stay.
            if( this.MCpointlist.ContainsKey( data ) )
                {
                this.MCpointlist.Remove( data );
                }
            }


        public MCsymbol GetSymbol( int ix )
            {
            MCsymbol sym = null;

            // ix is 0-based; out of range or an invalid symbol gives null.
            if( ix < this.MCsymbollist.Count && ix > -1 )
                {
                sym = (MCsymbol)this.MCsymbollist[ix];
                }

            if( sym != null )
                {
                if( !sym.IsValid() )
                    {
                    sym = null;
                    }
                }

            return sym;
            }

        public int GetLinestyleIndexByName( string name )
            {
            // 0-based index of the first non-deleted line style with exactly this name, or -1.
            for( int i = 0; i < this.MClinestylelist.Count; i++ )
                {
                MCsymbol xsym = (MCsymbol)this.MClinestylelist[i];

                if( !xsym.Deleted )
                    {
                    if( xsym.name == name )
                        {
                        return i;
                        }
                    }
                }

            return -1;
            }

        public int GetSymbolCount()
            {
            // Includes deleted symbols.
            return this.MCsymbollist.Count;
            }

        /// <summary>
        /// Purge Duplicate Symbols and Line Styles, keeping the first of each name
        /// </summary>
        public void PurgeDuplicateSymbols()
            {
            // Line styles first, then symbols.
            PurgeDuplicateSymbols( MC_Constants.SymbolType.Linestyle );
            PurgeDuplicateSymbols( MC_Constants.SymbolType.Symbol );
            }


        /// <summary>
        /// Purge Duplicate Symbols of one type, keeping the first of each name
        /// </summary>
        /// <param name="func">Symbol or LineStyle</param>
        public void PurgeDuplicateSymbols( MC_Constants.SymbolType func )
            {
            // Names already seen; SortedList<string, bool> compares them with case, so "Tree" and
            // "TREE" are both kept.
            SortedList<string, bool> list = new SortedList<string, bool>();


            // The first symbol with a given name stays; later ones with the same name are removed.
            // Deleted or unnamed entries are neither counted nor removed.
            if( func == MC_Constants.SymbolType.Symbol && this.MCsymbollist.Count > 0 )
                {
                for( int i = 0; i < MCsymbollist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MCsymbollist[i];

                    if( !cs.Deleted && !string.IsNullOrEmpty( cs.name ) )
                        {
                        if( !list.ContainsKey( cs.name ) )
                            {
                            list.Add( cs.name, true );
                            }
                        else
                            {
                            //if the name already existed, it is a dup, 
                            //so delete, remove duplicates
                            MCsymbollist.RemoveAt( i );
                            i--; //shift to compensate
                            }
                        }
                    }
                }
            else if( func == MC_Constants.SymbolType.Linestyle && this.MClinestylelist.Count > 0 )
                {
                for( int i = 0; i < MClinestylelist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MClinestylelist[i];

                    if( !cs.Deleted && !String.IsNullOrEmpty( cs.name ) )
                        {
                        if( !list.ContainsKey( cs.name ) )
                            {
                            list.Add( cs.name, true );
                            }
                        else
                            {
                            // After RemoveAt the next entry sits at the same index, hence i--
                            // before the loop moves on.
                            MClinestylelist.RemoveAt( i );
                            i--;
                            }
                        }
                    }
                }
            }


        /// <summary>
        /// Add New Symbols to the MCD Linestyle or the Symbol List.  The new symbols, those that
        /// don't exist in the source are put at the end.  Change this functions will required
        /// major changes to the findlast code
        /// </summary>
        /// <param name="func"></param>
        /// <param name="symbolList"></param>
        public void MergeNewSymbols( MC_Constants.SymbolType func, ArrayList symbolList )
            {
            // Names of this job's active symbols or line styles, compared exactly.
            string[] syms = GetAllSymbols( func );

            foreach( MCsymbol sym in symbolList )
                {
                bool found = false;

                if( syms != null && syms.Length > 0 )
                    {
                    foreach( string s in syms )
                        {
                        if( s == sym.name )
                            {
                            found = true;
                            break;
                            }
                        }
                    }

                // Symbols whose name is new are appended to the end, so existing 1-based indexes
                // stay the same.
                if( !found )
                    {
                    //Add each symbol to the main file
                    if( func == MC_Constants.SymbolType.Symbol )
                        {
                        this.MCsymbollist.Add( sym );
                        }
                    else
                        {
                        this.MClinestylelist.Add( sym );
                        }
                    }
                }
            }


        //Used in service the symbol editors
        public ArrayList GetAllActiveSymbols( MC_Constants.SymbolType func )
            {
            // Returns the symbol objects themselves, without deleted or unnamed ones; an empty
            // list when there are none.
            ArrayList sl = new ArrayList();

            if( func == MC_Constants.SymbolType.Symbol )
                {
                if( this.MCsymbollist.Count > 0 )
                    {
                    for( int i = 0; i < this.MCsymbollist.Count; i++ ) 
                        {
                        MCsymbol cs = (MCsymbol)this.MCsymbollist[i];

                        if( !cs.Deleted && !String.IsNullOrEmpty( cs.name ) )
                            {
                            sl.Add( cs );
                            }
                        }
                    }
                }
            else if( func == MC_Constants.SymbolType.Linestyle )
                {
                if( this.MClinestylelist.Count > 0 )
                    {
                    for( int i = 0; i < this.MClinestylelist.Count; i++ )
                        {
                        MCsymbol cs = (MCsymbol)this.MClinestylelist[i];

                        if( !cs.Deleted && !String.IsNullOrEmpty( cs.name ) )
                            {
                            sl.Add( cs );
                            }
                        }
                    }
                }


            return sl;
            }


        /// <summary>
        /// Get all the names in either Symbols List or LinesLytes
        /// </summary>
        /// <param name="func">Symbols or Linestyles</param>
        /// <returns>An Array of Names, else Null</returns>
        public string[] GetAllSymbols( 
          MC_Constants.SymbolType func )
            {
            return this.GetAllSymbols( func, false );
            }

        public string[] GetAllSymbols(
          MC_Constants.SymbolType func,
          bool sorted )
            {
            // Active names only; a name's position here need not match its list index when deleted
            // entries were skipped.
            ArrayList symnames = new ArrayList( 100 );

            string[] symlist = null;

            // needs to avoid deleted symbols
            if( func == MC_Constants.SymbolType.Symbol )
                {
                if( this.MCsymbollist.Count > 0 )
                    {
                    for( int i = 0; i < this.MCsymbollist.Count; i++ )
                        {
                        MCsymbol cs = (MCsymbol)this.MCsymbollist[i];

                        if( !cs.Deleted && !String.IsNullOrEmpty( cs.name ) )
                            {
                            symnames.Add( cs.name );
                            }
                        }
                    }
                }
            else if( func == MC_Constants.SymbolType.Linestyle )
                {
                if( this.MClinestylelist.Count > 0 )
                    {
                    for( int i = 0; i < this.MClinestylelist.Count; i++ )
                        {
                        MCsymbol cs = (MCsymbol)this.MClinestylelist[i];
                        if( !cs.Deleted && !string.IsNullOrEmpty( cs.name ) )
                            {
                            symnames.Add( cs.name );
                            }
                        }
                    }
                }

            // null, not an empty array, when there are no names; sorting is optional.
            if( symnames.Count > 0 )
                {
                if( sorted )
                    {
                    symnames.Sort();
                    }

                return CStools.ArrayListToStringArray( symnames );
                }

            return symlist;
            }


        /// <summary>
        /// Add One Symbol Unique in Symbols or LinesLytes List
        /// </summary>
        /// <param name="func">Function Type s or l</param>
        /// <param name="sym">Symbol object</param>
        public void AddUniqueSymbol( MC_Constants.SymbolType func, MCsymbol sym )
            {
            // Every symbol whose name matches ignoring case is flagged deleted; the last match's
            // slot then receives sym. With "Tree" at 1 and "TREE" at 4, entry 1 stays flagged and
            // entry 4 is replaced.
            int ix = -1;

            if( func == MC_Constants.SymbolType.Symbol )
                {
                //check if symbol  exists
                for( int i = 0; i < MCsymbollist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MCsymbollist[i];

                    if( String.Compare( cs.name, sym.name, true ) == 0 )
                        {
                        cs.Deleted = true;
                        ix = i;

                        // need to set all as deleted!
                        }
                    }

                // No match: sym is appended to the end.
                if( ix == -1 )
                    {
                    MCsymbollist.Add( sym );
                    }
                else
                    {
                    // Replacing in place keeps the index that points and layers use to refer to
                    // it.
                    MCsymbollist[ix] = sym;
                    }
                }
            else if( func == MC_Constants.SymbolType.Linestyle )
                {
                for( int i = 0; i < MClinestylelist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MClinestylelist[i];

                    if( String.Compare( cs.name, sym.name, true ) == 0 )
                        {
                        cs.Deleted = true;
                        ix = i;

                        // Change Deleted attribute for all symbols with this name
                        }
                    }

                if( ix == -1 )
                    {
                    MClinestylelist.Add( sym );
                    }
                else
                    {
                    MClinestylelist[ix] = sym;
                    }
                }
            }



        /// <summary>
        /// Use together with FinishSymbolUpdate()
        /// for when we must rebuild the symbols so that a required list of points is kept correctly
        /// </summary>
        /// <param name="func">Symbol or LineStyle</param>
        public void StartSymbolUpdate( MC_Constants.SymbolType func )
            {
            //mark all the deleted - so wee can tell which have been deleted
            if( func == MC_Constants.SymbolType.Symbol )
                {
                // Flags every entry as deleted and records its index; entries that the caller
                // replaces during the update (for example through AddUniqueSymbol) are the new
                // objects, and those still flagged are cleaned up by FinishSymbolUpdate.
                for( int i = 0; i < MCsymbollist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MCsymbollist[i];

                    cs.PreviousIndex = cs.CurrentIndex = i;
                    cs.Deleted = true;
                    }
                }
            else if( func == MC_Constants.SymbolType.Linestyle )
                {
                for( int i = 0; i < MClinestylelist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MClinestylelist[i];

                    cs.PreviousIndex = cs.CurrentIndex = i;
                    cs.Deleted = true;
                    }
                }
            }


        /// <summary>
        /// Reset the Symbols In LayersLists that reference the symbol index passed in
        /// </summary>
        /// <param name="symix">Index of the symbol to reset</param>
        /// <returns>Count of Changed Layers</returns>
        public int ResetLayersLinestyle( int symix )
            {
            int count = 0;

            //symix is zero based so we must use compensation to base symbol
            int ix = symix + 1;

            // ltype is 1-based, so symix 2 clears layers whose ltype is 3; the count returned is
            // the number of layers changed.
            foreach( MClayer mclayer in MClayerlist.Values )
                {
                if( mclayer.ltype == ix )
                    {
                    mclayer.ltype = 0;
                    count++;
                    }
                }

            return count;
            }

        public int ResetAllPointSymbols()
            {
            int count = 0;

            // Each point's symbol index is set from its code through GetSymbolIndex; the number of
            // changed points is returned.
            foreach( MCfilept pt in this.MCpointlist.Values )
                {
                int ix = this.GetSymbolIndex( pt.code );

                if( pt.circle != ix )
                    {
                    pt.circle = ix;
                    count++;
                    }
                }

            return count;
            }


        /// <summary>
        /// Use together with StartSymbolUpdate()
        /// for when we must build all the symbols AND KEEP a required  set of points in a list.
        /// </summary>
        /// <param name="func">Symbol or LineStyle</param>
        /// <returns>count of changed symbols</returns>
        public int FinishSymbolUpdate( MC_Constants.SymbolType func )
            {
            int count = 0;

            // For every entry still flagged deleted, references to it are cleared (point circles
            // for symbols, layer ltypes for line styles) and the entry is reset.
            if( func == MC_Constants.SymbolType.Symbol )
                {
                for( int i = 0; i < MCsymbollist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MCsymbollist[i];

                    if( cs.Deleted )
                        {
                        count += this.ClearPointSymbols( i );
                        cs.Reset();
                        }
                    }
                }
            else if( func == MC_Constants.SymbolType.Linestyle )
                {
                for( int i = 0; i < MClinestylelist.Count; i++ )
                    {
                    MCsymbol cs = (MCsymbol)MClinestylelist[i];

                    if( cs.Deleted )
                        {
                        count += this.ResetLayersLinestyle( i );
                        cs.Reset();
                        }
                    }
                }

            // compare pt.codes with actual code 
            this.ResetAllPointSymbols();
            
            // Returns only the references cleared above; the symbol re-evaluation of all points
            // done just before runs for both types and is not counted.
            return count;
            }


        public MCtext GetText( Int64 layid, Int64 id )
            {
            // Unknown layer or ID gives null; the texts are scanned in list order.
            MClayer mclayer = GetMCLayer( layid );

            if( mclayer != null )
                {
                for( int i = 0; i < mclayer.texts.Count; i++ )
                    {
                    MCtext txt = mclayer.texts[i];
                    if( txt.ID == id )
                        {
                        return txt;
                        }
                    }
                }
            return null;
            }

        public MCarc GetArc( Int64 layid, Int64 id )
            {
            MClayer mclayer = GetMCLayer( layid );

            if( mclayer != null )
                {
                for( int i = 0; i < mclayer.arcs.Count; i++ )
                    {
                    MCarc arc = mclayer.arcs[i];
                    
                    if( arc.ID == id )
                        {
                        return arc;
                        }
                    }
                }
            return null;
            }

        public void DeleteLines( MClayer lay, SortedList<Int64, bool> objects, bool globalDelete )
            {
            // Each pass removes the first match and starts again from the front; the loop ends
            // after a pass that reaches the end without removing. With globalDelete the list is
            // emptied and objects is never read, so it may be null.
            bool deleting = true;

            while( deleting )
                {
                int i = 0;

                for ( i = 0; i < lay.lines.Count; i++ )
                    {
                    MCline line = lay.lines[i];

                    // Matches by entity ID.
                    if ( globalDelete || objects.ContainsKey( line.ID ) )
                        {
                        lay.lines.RemoveAt( i );
                        break;
                        }
                    }

                // A pass that got to the end found nothing more to delete.
                if ( i >= lay.lines.Count )
                    {
                    deleting = false;
                    }
                }
            }

        public void DeleteArcs( MClayer lay, SortedList<Int64, bool> objects, bool globalDelete )
            {
            bool deleting = true;

            while( deleting )
                {
                int i = 0;

                for( i = 0; i < lay.arcs.Count; i++ )
                    {
                    MCarc arc = lay.arcs[i];

                    if( globalDelete || objects.ContainsKey( arc.ID ) )
                        {
                        lay.arcs.RemoveAt( i );
                        break;
                        }
                    }

                if( i >= lay.arcs.Count )
                    {
                    deleting = false; 
                    }
                }
            }

        public void DeleteArc( MClayer lay, Int64 id )
            {
            // Removes only the first arc with this ID.
            for( int i = 0; i < lay.arcs.Count; i++ )
                {
                if( lay.arcs[i].ID == id )
                    {
                    lay.arcs.RemoveAt( i );
                    return;
                    }
                }
            }

        public void DeleteTexts( MClayer lay, SortedList<Int64, bool> objects, bool globalDelete )
            {
            bool deleting = true;

            while( deleting )
                {
                int i = 0;

                for ( i = 0; i < lay.texts.Count; i++ )
                    {
                    MCtext text = lay.texts[i];

                    if ( globalDelete || objects.ContainsKey( text.ID ) )
                        {
                        lay.texts.RemoveAt( i );
                        break;
                        }
                    }

                if ( i >= lay.texts.Count )
                    {
                    deleting = false;
                    }
                }
            }


        private void OffsetScaleRotate(
          AnaliticalInsert offset,
          ref double px, ref double py, ref double pz )
            {
            // Scales each axis by the insert's factors, then rotates about the origin and moves by
            // the insertion point; z is only scaled.
            px = px * offset.Sx1;
            py = py * offset.Sy1;
            pz = pz * offset.Sz1;


            double destE = 0;
            double destN = 0;

            // polar gives the bearing and distance of the scaled point from the origin.
            SurveyMaths.polar( px, py, ref destE, ref destN );

            double finalE = 0;
            double finalN = 0;

            double angle = offset.Rot;

            // The insert rotation is taken off the bearing before converting back: a point (2,0)
            // has bearing 90 and distance 2; with Rot 90 the bearing becomes 0, giving (0,2).
            SurveyMaths.coord(
                SurveyMaths.degrees( destE - angle ),
                destN,
                ref finalE, ref finalN );

            // Insert at (100,50) moves that to (100,52).
            px = offset.Point.x + finalE;
            py = offset.Point.y + finalN;
            }


        public void GetContourableTrianglePoints(
          string SurfaceName,
          ref ArrayList points,
          ref TinNetworkLimits limit )
            {
            // Without a surface manager nothing is added.
            if( !IsSurfaceManagerValid )
                {
                return;
                }


            ArrayList triPts = null;
            Dictionary<UInt32, TrianglePointHeight> boundaryPts = null;

            // No surface name uses the job-level point list; a named surface uses its own triangle
            // points and boundary points.
            if( string.IsNullOrEmpty( SurfaceName ) )
                {
                triPts = this.SurfaceMng.GetTrianglePoints();
                }
            else
                {
                triPts = SurfaceData.GetTrianglePoints( SurfaceName );

                boundaryPts = SurfaceData.GetTriangleBoundaryPoints( SurfaceName );
                }

            MCfilept p = null;
            double e = 0.0;
            double n = 0.0;
            float h = 0.0f;


            // Each triangle point's coordinate is looked for in turn; points not found anywhere
            // are left out.
            foreach( uint i in triPts )
                {
                bool foundPoint = false;

                // Job-level points are looked for in the merged manager first.
                if( string.IsNullOrEmpty( SurfaceName ) )
                    {
                    foundPoint = this.MergedTriangleMng.GetTriangleCoordinate( i, ref e, ref n, ref h, true );
                    }

                // Then in the point table; for a named surface a boundary point's height replaces
                // the table height.
                if( !foundPoint )
                    {
                    if( this.MCpointlist.ContainsKey( i ) )
                        {
                        p = this.MCpointlist[i];

                        if( p != null )
                            {
                            e = p.east;
                            n = p.north;
                            h = p.height;

                            foundPoint = true;
                            if ( boundaryPts != null && boundaryPts.ContainsKey( i ) )
                                {
                                h = boundaryPts[i].heightDs;
                                }
                            }
                        }
                    }

                // Last in the merged manager, for points of a named surface that the table does
                // not hold.
                if( !foundPoint )
                    {
                    //still not found so look for the merged points
                    foundPoint = this.MergedTriangleMng.GetTriangleCoordinate(
                        i, ref e, ref n, ref h, true );
                    }


                if( foundPoint )
                    {
                    AddContourableTrianglePoints( i, e, n, h, ref points, ref limit );
                    }
                }


            // Boundary points are added afterwards; any already added at the same coordinate are
            // skipped by AddContourableTrianglePoints.
            if( boundaryPts != null )
                {
                foreach( uint key in boundaryPts.Keys )
                    {
                    TrianglePointHeight pointHeight = boundaryPts[key];
                    AddContourableTrianglePoints(
                        pointHeight.num, pointHeight.x, pointHeight.y, pointHeight.heightDs,
                        ref points, ref limit );
                    }
                }
            }


        /// <summary>
        /// Add the Triange Point and Height into the ArrayList for Contouring using a Points List
        /// </summary>
        /// <param name="ptno">Point Number</param>
        /// <param name="east">Eastings</param>
        /// <param name="north">Northings</param>
        /// <param name="height">Height</param>
        /// <param name="points">Point List Contatiner</param>
        /// <param name="limit">The Tin Network Limits</param>
        public void AddContourableTrianglePoints(
          uint ptno,
          double east,
          double north,
          double height,
          ref ArrayList points,
          ref TinNetworkLimits limit )
            {
            bool addPoint = true;

            // A point at a coordinate already in the list is not added again; the check is a
            // linear scan.
            foreach( TrianglePoint pts in points )
                {
                if( pts.IsSameCoordinate( east, north ) )
                    {
                    addPoint = false;
                    break;
                    }
                }


            if( addPoint )
                {
                // Only an added point widens the limits, so limit must hold starting extremes
                // before the first call.
                TrianglePoint te = new TrianglePoint( ptno, east, north, 0 );
                
                //Add Points for Contouring
                points.Add( te );


                //Increase Extremity limits
                if( east < limit.xmin )
                    {
                    limit.xmin = east;
                    }
                if( east > limit.xmax )
                    {
                    limit.xmax = east;
                    }


                if( north < limit.ymin )
                    {
                    limit.ymin = north;
                    }
                if( north > limit.ymax )
                    {
                    limit.ymax = north;
                    }


                if( height < limit.min_height )
                    {
                    limit.min_height = height;
                    }
                if( height > limit.max_height )
                    {
                    limit.max_height = height;
                    }
                }
            }


        #region Merging CurrentSurface Triangle Data
        /// <summary>
        /// Add the Point and Height for the Specified Merged Point to the TriangleData's Dictionary of Merged Points
        /// </summary>
        /// <param name="pointHeight">The Triangle Point and Height</param>
        public void AddMergedTrianglePointHeight( TrianglePointHeight pointHeight )
            {
            // Needs MergedTriangleMng, which exists only after CreateManagers.
            MergedTriangleMng.AddTrianglePointHeight( pointHeight );
            }
        #endregion



        /// <summary>
        /// Find Nearest Point then Triangle then Edges of Triangles near us
        /// </summary>
        /// <param name="e">Eastings of the Mouse Click</param>
        /// <param name="n">Northings of the Mouse Click</param>
        /// <param name="visible">Is the point visible</param>
        /// <param name="edge">Used when snappping to nearest point</param>
        /// <returns>Triangle Points, else Null</returns>
        public uint[] FindNearestTriangle( double e, double n, bool visible, bool edge )
            {
            // Up to three nearest points are gathered, then the drawn surfaces are searched for a
            // triangle by containing the click, then by holding all three points, then by holding
            // any two of them.
            int pts = 3;
            bool atriPt = false;

            ArrayList al = new ArrayList();

            uint[] fptnos = new uint[pts];
            //loop and find nearest for each count
            uint[] ptnos = new uint[pts];

            // Three zero slots at first; each found point is stored in it so the next search skips
            // it.
            uint[] searchPoints = new uint[( al.Count + 3 )];
            int arrayIx = pts;


            foreach( uint pt in al )
                {
                searchPoints[arrayIx++] = pt;
                }


            // The search stops at the first nearest point that is not a vertex of any surface
            // triangle, or when no point is left.
            for( int i = 0; i < pts; i++ )
                {
                fptnos[i] = this.FindNearestMCPoint( e, n, visible, searchPoints );

                if( fptnos[i] == 0 )
                    {
                    break;
                    }

                atriPt = false;
                
                //Get the Point and Check For Triangles
                MCfilept sp = GetFilePoint( fptnos[i] );

                if( sp != null )
                    {
                    // Only contour points are checked against the surfaces' sorted triangle point
                    // lists.
                    if( sp.Contourable() )
                        {
                        foreach( MCSurface surface in SurfaceData.SurfacesData )
                            {
                            ArrayList points = surface.GetTrianglePoints();

                            if( points != null )
                                {
                                // BinarySearch relies on the triangle point list being sorted.
                                if( points.BinarySearch( fptnos[i] ) > -1 )
                                    {
                                    atriPt = true;
                                    break;
                                    }
                                }
                            }
                        }
                    }


                // Excludes this point from the next nearest-point search.
                searchPoints[i] = fptnos[i];

                if( atriPt == false )
                    {
                    al.Add( fptnos[i] );
                    break;
                    }
                }

            //See if We have Points found
            bool foundPoints = false;
            for( int i = 0; i < pts; i++ )
                {
                if( fptnos[i] != 0 )
                    {
                    foundPoints = true;
                    }
                }

            // No point found at all: null.
            if( !foundPoints )
                {
                return null;
                }

            bool found = false;
            bool isedge = false;

            for( int i = 0; i < SurfaceData.SurfacesData.Count; i++ )
                {
                if( ( (MCSurface)SurfaceData.SurfacesData[i] ).InUse &&
                    ( (MCSurface)SurfaceData.SurfacesData[i] ).DrawTriangles )
                    {
                    // While set, GetTriangleCoordinate also finds this surface's own points.
                    this.CurrentSurfaceTriangleMng = ( (MCSurface)SurfaceData.SurfacesData[i] ).GetTriangleBoundaryPointManager();

                    ArrayList points = ( (MCSurface)SurfaceData.SurfacesData[i] ).GetTriangleEdgeVertexList();

                    if( points != null )
                        {
                        foreach( VertexEdge ee in points )
                            {
                            double cx1 = 0.0, cy1 = 0.0, cx2 = 0.0, cy2 = 0.0, cx3 = 0.0, cy3 = 0.0;

                            // The click must fall inside a triangle whose three vertices all have
                            // known coordinates.
                            if( GetTriangleCoordinate( ee.v[0], ref cx1, ref cy1 ) &&
                                GetTriangleCoordinate( ee.v[1], ref cx2, ref cy2 ) &&
                                GetTriangleCoordinate( ee.v[2], ref cx3, ref cy3 ) )
                                {
                                if( SurveyMaths.point_in_triangle( e, n,
                                    cx1, cy1, cx2, cy2, cx3, cy3 ) == true )
                                    {
                                    // With edge false any containing triangle is accepted; with
                                    // edge true only an edge triangle is, and a containing
                                    // non-edge triangle sets isedge.
                                    if( !edge || ee.IsEdge() )
                                        {
                                        //found point but don't add
                                        isedge = false;
                                        found = true;
                                        }
                                    else
                                        {
                                        //found point and detected an edge
                                        isedge = true;
                                        }
                                    }
                                }

                            // retrieve the closest vertex in the triangle
                            if( found )
                                {
                                fptnos[0] = ee.v[0];
                                fptnos[1] = ee.v[1];
                                fptnos[2] = ee.v[2];
                                break;
                                }
                            }

                        // test by points
                        if( !found )
                            {
                            foreach( VertexEdge ee in points )
                                {
                                if( ee.IsValid() )
                                    {
                                    // Second try: a triangle holding all three nearest points.
                                    if( ee.Contains( fptnos[0], fptnos[1], fptnos[2] ) )
                                        {
                                        if( !edge || ee.IsEdge() )
                                            {
                                            found = true;
                                            }
                                        }

                                    if( found )
                                        {
                                        fptnos[0] = ee.v[0];
                                        fptnos[1] = ee.v[1];
                                        fptnos[2] = ee.v[2];
                                        break;
                                        }
                                    }
                                }
                            }

                        // test by pairs of points if not found
                        if( !found )
                            {
                            foreach( VertexEdge ee in points )
                                {
                                if( ee.IsValid() )
                                    {
                                    // Third try: a triangle holding any two of the nearest points.
                                    if( ee.Contains( fptnos[0], fptnos[1] ) ||
                                        ee.Contains( fptnos[0], fptnos[2] ) ||
                                        ee.Contains( fptnos[1], fptnos[2] ) )
                                        {
                                        if( !edge || ee.IsEdge() )
                                            {
                                            found = true;
                                            }
                                        }

                                    if( found )
                                        {
                                        fptnos[0] = ee.v[0];
                                        fptnos[1] = ee.v[1];
                                        fptnos[2] = ee.v[2];
                                        break;
                                        }
                                    }
                                }
                            }
                        }

                    if( found )
                        {
                        break;
                        }
                    }
                }

            // Indicate NOT Editing a Triangle
            this.CurrentSurfaceTriangleMng = null;

            // Returns the triangle's three vertex numbers only when found and isedge was not set;
            // the current surface manager has been cleared by now.
            if( found && !isedge )
                {
                return fptnos;
                }

            return null;
            }

        /// <summary>
        /// Find the Triangle with the MCPoints i.e. 1 2 3 Finds: 1 2 3 & 2 1 3 etc for every surface
        /// </summary>
        /// <param name="ptnos">Point Numbers</param>
        /// <param name="visible">Visible Surfaces Only</param>
        /// <returns>Count of surfaces holding the triangle</returns>
        public int FindAllTriangles( uint[] ptnos, bool visible )
            {
            int cnt = 0;

            foreach( MCSurface surface in SurfaceData.SurfacesData )
                {
                if( surface.InUse )
                    {
                    // With visible true only drawn surfaces count; each in-use surface holding the
                    // triangle adds one.
                    if( !visible || surface.DrawTriangles )
                        {
                        bool found = surface.FindTriangle( ptnos );

                        if( found )
                            {
                            cnt++;
                            }
                        }
                    }
                }

            return cnt;
            }

        /// <summary>
        /// Removes the Triangle defined by the member parameter consecutive parameter list.
        /// </summary>
        /// <param name="ptnos">Ordered list of Point Numbers to Remove</param>
        /// <param name="visible">Only Search in Visible Surface</param>
        /// <returns>Status of Search</returns>
        public bool RemoveTriangle( uint[] ptnos, bool visible )
            {
            bool retvar = false;

            foreach( MCSurface surface in SurfaceData.SurfacesData )
                {
                if( surface.InUse )
                    {
                    if( !visible || surface.DrawTriangles )
                        {
                        // Removal stops at the first surface where it succeeds.
                        bool found = surface.RemoveTriangle( ptnos );
                        if( found )
                            {
                            retvar = true;
                            break;
                            }
                        }
                    }
                }

            return retvar;
            }

        public void ClearMergeOrTempTriangles()
            {
            if( !IsSurfaceManagerValid )
                {
                return;
                }

            // Clears the triangles in both managers without disposing them; does nothing when the
            // managers do not exist.
            this.SurfaceMng.ClearTriangles();

            this.MergedTriangleMng.ClearTriangles();

            this.CurrentSurfaceTriangleMng = null;
            }

        /// <summary>
        /// Return a point at the exact coordinates shoud one exist
        /// </summary>
        /// <param name="east">Easting in World Coordinates</param>
        /// <param name="north">Northing in World Coordinates</param>
        /// <returns>Point Number if Found, Else Zero!</returns>
        public uint FindTrianglePoint( double east, double north )
            {
            // first find a matching MCpoint
            uint mcpt = this.FindMCPoint( east, north );

            // The table is searched first; the current surface's points only while
            // FindNearestTriangle has it set.
            if( ( mcpt == 0 ) && ( this.CurrentSurfaceTriangleMng != null ) )
                {
                // now try triangle data points
                return this.CurrentSurfaceTriangleMng.FindTrianglePoint( east, north );
                }

            return mcpt;
            }


        public bool GetSurfaceTriangleCoordinate( 
            uint ptno,
            ref double east,
            ref double north,
            ref float height,
            TriangleDataManager surfTriMng )
            {
            // The given manager first; otherwise a table point's coordinates are filled in, and
            // the result says whether that point is contourable.
            if( surfTriMng.GetTriangleCoordinate( ptno, ref east, ref north, ref height, false ) )
                {
                return true;
                }
            else
                {
                if( this.MCpointlist.ContainsKey( ptno ) )
                    {
                    east = this.MCpointlist[ptno].east;
                    north = this.MCpointlist[ptno].north;
                    height = this.MCpointlist[ptno].height;

                    return this.MCpointlist[ptno].Contourable();
                    }
                }

            return false;
            }


        public bool GetTriangleCoordinate(
          uint ptno,
          ref double east, ref double north, ref float height,
          bool natSurf )
            {
            // Order here: current surface manager, merged manager, then the point table; the
            // four-argument overload below tries the table first.
            if( CurrentSurfaceTriangleMng != null )
                {
                if( CurrentSurfaceTriangleMng.GetTriangleCoordinate( ptno, ref east, ref north, ref height, natSurf ) )
                    {
                    return true;
                    }
                }


            // natSurf is passed on to the managers; a table point returns its contourable flag,
            // with coordinates filled in either way.
            if( MergedTriangleMng.GetTriangleCoordinate( ptno, ref east, ref north, ref height, natSurf ) )
                {
                return true;
                }
            else
                {
                if( this.MCpointlist.ContainsKey( ptno ) )
                    {
                    east = this.MCpointlist[ptno].east;
                    north = this.MCpointlist[ptno].north;
                    height = this.MCpointlist[ptno].height;

                    return this.MCpointlist[ptno].Contourable();
                    }
                }

            return false;
            }

        /// <summary>
        /// Get the MC Triangle Coorindate.
        /// Find Triangle Coordinate From the points list or the Manager's
        /// </summary>
        /// <param name="ptno">Point Number</param>
        /// <param name="east">Easting Value to be set</param>
        /// <param name="north">Northing Value to be set</param>
        /// <returns>Indication of success</returns>
        public bool GetTriangleCoordinate( uint ptno, ref double east, ref double north )
            {
            // The contour flag found is not passed back to the caller.
            bool cont = true;
            return this.GetTriangleCoordinate( ptno, ref east, ref north, ref cont );
            }

        public bool GetTriangleCoordinate( uint ptno, ref double east, ref double north, ref bool cont )
            {
            // A table point returns true even when it is not contourable; cont carries that flag.
            if( this.MCpointlist.ContainsKey( ptno ) )
                {
                east = this.MCpointlist[ptno].east;
                north = this.MCpointlist[ptno].north;
                cont = this.MCpointlist[ptno].Contourable();

                return true;
                }

            // do this so that we can search for triangle MPs which are not in the MCD points list
            if( CurrentSurfaceTriangleMng != null )
                {
                // Points not in the table are looked for in the current surface manager when one
                // is set, otherwise in the merged manager.
                return this.CurrentSurfaceTriangleMng.GetTriangleCoordinate( ptno, ref east, ref north, ref cont );
                }

            return this.MergedTriangleMng.GetTriangleCoordinate( ptno, ref east, ref north, ref cont );
            }


        public Dictionary<uint, TrianglePointHeight> GetTriangleVolumePoints()
            {
            // Both volume point methods read from the merged manager, which must exist.
            return MergedTriangleMng.GetPointDictionary();
            }

        public TrianglePointHeight GetTriangleVolumePoint( uint data )
            {
            return MergedTriangleMng.GetTriangleVolumePoint( data );
            }


        public Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints()
            {
            return GetTriangleBoundaryPoints( null );
            }

        public Dictionary<uint, TrianglePointHeight> GetTriangleBoundaryPoints( string SurfaceName )
            {
            // No name uses the job-level surface manager, which must exist; a name uses that
            // surface's data.
            if( String.IsNullOrEmpty( SurfaceName ) )
                {
                return SurfaceMng.GetTriangleBoundaryPoints();
                }
            else
                {
                return this.SurfaceData.GetTriangleBoundaryPoints( SurfaceName );
                }
            }


        public ArrayList GetTriangleEdgeVertexList()
            {
            return GetTriangleEdgeVertexList( null );
            }

        public ArrayList GetTriangleEdgeVertexList( string SurfaceName )
            {
            if( String.IsNullOrEmpty( SurfaceName ) )
                {
                return SurfaceMng.GetTriangleEdgeVertexList();
                }
            else
                {
                return this.SurfaceData.GetTriangleEdgeVertexList( SurfaceName );
                }
            }


        public ArrayList GetTrianglePoints()
            {
            return GetTrianglePoints( null );
            }

        public ArrayList GetTrianglePoints( string SurfaceName )
            {
            if( String.IsNullOrEmpty( SurfaceName ) )
                {
                return SurfaceMng.GetTrianglePoints();
                }
            else
                {
                return SurfaceData.GetTrianglePoints( SurfaceName );
                }
            }

        public ArrayList GetBreakLines( string SurfaceName )
            {
            // Break lines belong to named surfaces; no name gives a new, empty list.
            if( String.IsNullOrEmpty( SurfaceName ) )
                {
                return new ArrayList();
                }
            else
                {
                return this.SurfaceData.GetBreakLines( SurfaceName );
                }
            }


        /// <summary>
        /// Get the FileID
        /// </summary>
        /// <returns></returns>
        public int GetCurrentFileID()
            {
            return this.fileID;
            }


        /// <summary>
        /// Update the MCD Data Limits
        /// </summary>
        public void UpdatePointExtents()
            {
            // Default job limits, no skipped points, no expansion.
            UpdatePointExtents( null, false, null );
            }

        /// <summary>
        /// Update the MCD Data Limits and/or assign job limits
        /// </summary>
        /// <param name="ext">Job Limits</param>
        /// <param name="expand">Expand Data Set Atempt?</param>
        /// <param name="skipPoints">Points to Exclude from Limit Testing</param>
        public void UpdatePointExtents( double[] ext, bool expand, SortedList skipPoints )
            {
            // Job limits come from ext when given, otherwise from the header's defaults; point,
            // circle and arc extents are then added.
            if( ext != null )
                {
                this.MChead.SetJob( ext[0], ext[1], ext[2], ext[3] );
                }
            else
                {
                this.MChead.SetJobDefaults();
                }



            // Both calls change the caller's skipPoints: every arc centre is added, then points
            // used as line or arc ends on user layers are taken out, so centres that are not also
            // ends are left out of the extents. A null skipPoints excludes nothing.
            GetCircleCentrePoints( skipPoints );
            GetLineArcPoints( skipPoints, false );


            #region Check MCD Points' Extents


            // Every point not skipped widens the extents.
            if( skipPoints == null || skipPoints.Count == 0 )
                {
                foreach( MCfilept filept in MCpointlist.Values )
                    {
                    MChead.CheckExtents( filept.east, filept.north );
                    }
                }
            else
                {
                foreach( MCfilept filept in MCpointlist.Values )
                    {
                    if( !skipPoints.ContainsKey( filept.ptno ) )
                        {
                        MChead.CheckExtents( filept.east, filept.north );
                        }
                    }
                }

            #endregion


            foreach( MClayer mclayer in MClayerlist.Values )
                {
                foreach( MCarc mcarc in mclayer.arcs )
                    {
                    // An arc whose from and to points are the same is a full circle; arcs on every
                    // layer count, system layers included.
                    bool circle = ( ( mcarc.from == mcarc.topt ) ? true : false );

                    MCfilept arc_cpoint = GetFilePoint( mcarc.centre );
                    MCfilept arc_frpoint = GetFilePoint( mcarc.from );
                    MCfilept arc_topoint = GetFilePoint( mcarc.topt );

                    // Needs the centre and start point; the radius is the distance between them.
                    if( arc_cpoint != null && arc_frpoint != null )
                        {
                        //Get the 4 Compass Points
                        PointD[] point_direction = GetArcPointCompassPointExtents(
                            arc_cpoint.east, arc_cpoint.north,
                            arc_cpoint.Distance( arc_frpoint ) );


                        //if it is a circle then we want all coordinates
                        if( circle )
                            {
                            // A circle with centre (100,100) and radius 5 widens the extents to
                            // 95..105 on both axes.
                            for( int nn = 0; nn < point_direction.Length; nn++ )
                                {
                                MChead.CheckExtents( point_direction[nn].X, point_direction[nn].Y );
                                }
                            }
                        else if( arc_topoint != null )
                            {
                            //If it is not a circle, then we need to know what coordinates to get
                            double fromBrg = 0;
                            double toBrg = 0;
                            double compassBrg = 0;
                            double dist = 0;

                            // Bearings are taken from each point toward the centre, reversed by
                            // 180 degrees for all three alike, so the included-angle test below is
                            // unchanged by the reversal.
                            SurveyMaths.polar(
                                arc_cpoint.east - arc_frpoint.east,
                                arc_cpoint.north - arc_frpoint.north,
                                ref fromBrg, ref dist );

                            SurveyMaths.polar(
                                arc_cpoint.east - arc_topoint.east,
                                arc_cpoint.north - arc_topoint.north,
                                ref toBrg, ref dist );


                            //Test against the four points we have for compasses theoritcally giving extremities
                            for( int nn = 0; nn < point_direction.Length; nn++ )
                                {
                                // A compass point counts only when its bearing lies within the
                                // arc's span from start to end.
                                SurveyMaths.polar(
                                    arc_cpoint.east - point_direction[nn].X,
                                    arc_cpoint.north - point_direction[nn].Y,
                                    ref compassBrg, ref dist );


                                //This test, determines whether we should use this point's coordinate
                                if( SurveyMaths.included_angle(
                                    fromBrg, toBrg, compassBrg ) != 0 )
                                    {
                                    MChead.CheckExtents( point_direction[nn].X, point_direction[nn].Y );
                                    }
                                }
                            }
                        }

                    }
                }

            // With expand the header enlarges extents that have no width or height.
            if( expand )
                {
                //Expand Extremites
                MChead.ExpandFlatExtents();
                }
            }


        /// <summary>
        /// Get the 4 Compass Point Extents for an Arc
        /// </summary>
        /// <param name="ce">Eastings of Arc Centre</param>
        /// <param name="cn">Northings of Arc Centre</param>
        /// <param name="radius">Radius</param>
        /// <returns>Point Array of Easting / Northings</returns>
        private PointD[] GetArcPointCompassPointExtents( 
            double ce,
            double cn,
            double radius )
            {
            // The arc's four compass points; their bounding box encloses the whole circle.
            PointD[] pointArray = new PointD[4];

            int ix = 0;

            pointArray[ix++] = new PointD( ce + radius, cn ); //  east of center
            pointArray[ix++] = new PointD( ce - radius, cn );//  west of center
            pointArray[ix++] = new PointD( ce, cn + radius ) ;//  north of centre
            pointArray[ix++] = new PointD( ce, cn - radius ) ;//  south of center

            return pointArray;
            }

        /// <summary>
        /// Removes from the skip list those points which are used by lines or arcs on user layers
        /// </summary>
        /// <param name="skipPoints">Points to skip, may be null</param>
        /// <param name="includeCentres">Also remove arc centres</param>
        public void GetLineArcPoints( SortedList skipPoints, bool includeCentres )
            {
            // Does nothing for a null list.
            if( skipPoints == null )
                {
                return;
                }

            foreach( MClayer mcd_layer in this.MClayerlist.Values )
                {
                // Only user layers count; arc centres are removed only when includeCentres is
                // true.
                if( MC_Constants.IsValidUserLayer( mcd_layer.name ) )
                    {
                    foreach( MCarc mcarc in mcd_layer.arcs )
                        {
                        if( skipPoints.ContainsKey( mcarc.from ) )
                            {
                            skipPoints.Remove( mcarc.from );
                            }

                        if( skipPoints.ContainsKey( mcarc.topt ) )
                            {
                            skipPoints.Remove( mcarc.topt );
                            }

                        if( includeCentres && skipPoints.ContainsKey( mcarc.centre ) )
                            {
                            skipPoints.Remove( mcarc.centre );
                            }
                        }


                    foreach( MCline mcline in mcd_layer.lines )
                        {
                        if( skipPoints.ContainsKey( mcline.from ) )
                            {
                            skipPoints.Remove( mcline.from );
                            }

                        if( skipPoints.ContainsKey( mcline.topt ) )
                            {
                            skipPoints.Remove( mcline.topt );
                            }
                        }
                    }
                }
            }

        public void GetCircleCentrePoints( SortedList skipPoints )
            {
            if( skipPoints == null )
                {
                return;
                }

            foreach( MClayer mclayer in MClayerlist.Values )
                {
                foreach( MCarc arc in mclayer.arcs )
                    {
                    // Adds every arc's centre, not only those of full circles, with value false;
                    // keys already present keep their value.
                    if( !skipPoints.ContainsKey( arc.centre ) )
                        {
                        skipPoints.Add( arc.centre, false );
                        }
                    }
                }
            }


        public MCarc GetMCArcByPoints( uint[] pts, ref MClayer lay )
            {
            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                foreach( MCarc vararc in mclayer.arcs )
                    {
                    // Matches from, to and centre in that order; lay is set to the owning layer
                    // and left unchanged when nothing matches; pts needs three entries.
                    if( vararc.from == pts[0] && vararc.topt == pts[1] && vararc.centre == pts[2] )
                        {
                        lay = mclayer;
                        return vararc;
                        }
                    }
                }

            return null;
            }

        /// <summary>
        /// Get those points used by individual arcs
        /// </summary>
        /// <param name="arcPoints">Array list of points</param>
        /// <param name="circlesOnly">Only full circles</param>
        public void GetArcPoints( ArrayList arcPoints, bool circlesOnly )
            {
            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                foreach( MCarc varcl in mclayer.arcs )
                    {
                    // circlesOnly adds from and centre of each full circle; otherwise from, to and
                    // centre of every arc; repeated numbers are kept.
                    if( circlesOnly )
                        {
                        if( varcl.from == varcl.topt )
                            {
                            arcPoints.Add( varcl.from );
                            arcPoints.Add( varcl.centre );
                            }
                        }
                    else
                        {
                        arcPoints.Add( varcl.from );
                        arcPoints.Add( varcl.topt );
                        arcPoints.Add( varcl.centre );
                        }
                    }
                }
            }

        public void GetLinePoints( ArrayList Points )
            {
            // Adds both ends of every line on every layer, repeats included.
            foreach( MClayer mclayer in this.MClayerlist.Values )
                {
                foreach( MCline varcl in mclayer.lines )
                    {
                    Points.Add( varcl.from );
                    Points.Add( varcl.topt );
                    }
                }
            }


        public string ValidCode( string code )
            {
            bool found = false;

            // Code compared with case; when no point uses it a localised exception is thrown,
            // otherwise the code is returned as given.
            foreach( MCfilept pt in MCpointlist.Values )
                {
                if( pt.code == code )
                    {
                    found = true;
                    break;
                    }
                }

            if( !found )
                {
                throw new Exception( Base.Platform.GetString(
                    "mc.Error.Code.Missing" ) );
                }

            return code;
            }

        public bool HeightValid( MCfilept pt )
            {
            // The float height is widened to double before the settings check.
            return PgmSet.HeightValid( (double)( pt.height ) );
            }

        public bool HeightValid( double ht )
            {
            return PgmSet.HeightValid( ht );
            }


        public string ValidLayer( string name )
            {
            bool found = false;

            // Exact, case-sensitive name match, unlike GetMCLayerByName; a missing layer throws a
            // localised exception.
            foreach( MClayer mc_layer in this.MClayerlist.Values )
                {
                if( mc_layer.name == name )
                    {
                    found = true;
                    break;
                    }
                }

            if( !found )
                {
                throw new Exception( Base.Platform.GetString(
                    "mc.Error.Layer.Missing" ) );
                }


            return name;
            }

        public bool ValidReader()
            {
            // False when there is no binary reader or its stream is missing or not readable.
            if( this.memr == null || this.memr.BaseStream == null || 
                !this.memr.BaseStream.CanRead )
                {
                return false;
                }

            return true;
            }


        public bool FileError( SerializationEventArgs e )
            {
            // Positive codes are open errors, negative codes save errors such as -301 from
            // SaveFinal, and 0 is no error.
            bool retvar = false;

            // reading error
            if( e.ErrorCode > 0 )
                {
                string message =
                    string.Format(
                        "Open File Error Code:{0} File Position: {1}",
                        e.ErrorCode, e.pos );

                this.LastErrorMessage = message;
                retvar = true;
                }

            // writing error
            if( e.ErrorCode < 0 )
                {
                string message =
                    string.Format(
                        "Save File Error Code:{0} File Position: {1}",
                        e.ErrorCode, e.pos );

                this.LastErrorMessage = message;
                retvar = true;
                }

            return retvar;
            }

        public bool StopOnBadPoint()
            {
            // A point's contour flag must be Y, y, N or n; any other value is taken as a bad point
            // and the user is asked whether to go on.
            if( this.currentPoint.cont == 'Y' || this.currentPoint.cont == 'y' ||
                this.currentPoint.cont == 'N' || this.currentPoint.cont == 'n' )
                {
                return false;
                }

            StringBuilder message = new StringBuilder();
            message.Append( Base.Platform.GetString( "Open.Error.Point.1000.Text" ) );
            message.Append( "\n\r\n\r" );

            message.Append( Base.Platform.GetString( "Open.Error.Point.1010.Text" ) );
            message.Append( "\t" );
            message.Append( ptno.ToString() );
            message.Append( "\n\r" );

            message.Append( Base.Platform.GetString( "Open.Error.Point.1020.Text" ) );
            message.Append( "\t" );
            message.Append( this.currentPoint.east.ToString() );
            message.Append( "\n\r" );

            message.Append( Base.Platform.GetString( "Open.Error.Point.1030.Text" ) );
            message.Append( "\t" );
            message.Append( this.currentPoint.north.ToString() );
            message.Append( "\n\r" );

            message.Append( Base.Platform.GetString( "Open.Error.Point.1040.Text" ) );
            message.Append( "\t" );
            message.Append( this.currentPoint.height.ToString() );
            message.Append( "\n\r" );

            message.Append( Base.Platform.GetString( "Open.Error.Point.1050.Text" ) );
            message.Append( "\t" );
            message.Append( this.currentPoint.code );
            message.Append( "\n\r" );

            message.Append( "\n\r" );
            message.Append( Base.Platform.GetString( "Open.Error.Point.9000.Text" ) );

            // Answering No returns true, which stops the open.
            return !MessageBox.AskYesNo( message.ToString() );
            }

        public bool StopOnFileWarning( string func, int count )
            {
            // Same test without the forced test mode.
            return this.StopOnFileWarning( func, count, false );
            }


        /// <summary>
        /// Indicates whether a big file must be corrected before the data can be loaded
        /// </summary>
        /// <param name="func">Name Of Problem</param>
        /// <param name="count">Problem Number</param>
        /// <param name="testnow">Just test the file</param>
        /// <returns>True - Do not then open the file, else false</returns>
        public bool StopOnFileWarning( string func, int count, bool testnow )
            {
            // True means stop; Yes and Cancel both stop, only No lets reading go on.
            bool msgReturn = true;

            StringBuilder message = new StringBuilder();

            message.Append( Base.Platform.GetString( "Open.Error.1000.Text" ) );
            message.Append( "\n\r\n\r" );

            // Points prompt from 150000 on, or always when testnow is set.
            if( func == "Points" )
                {
                if( count < 150000 && testnow == false )
                    {
                    return false;
                    }
                else
                    {
                    // In test mode an extra paragraph is added to the message.
                    if( testnow )
                        {
                        // during control point adjustment, we will need to open up
                        // broken files
                        message.Append( Base.Platform.GetString( "Open.Error.9000.Control.Text" ) );
                        message.Append( "\n\r\n\r" );
                        }
                    }

                message.Append( Base.Platform.GetString( "Open.Error.2010.Text" ) );
                }
            else if( func == "SymbolLines" )
                {
                // 9000 or more lines or arcs in one symbol prompt.
                if( count < 9000 )
                    {
                    return false;
                    }
                else
                    {
                    message.Append( Base.Platform.GetString( "Open.Error.3010.Text" ) );
                    }
                }
            else if( func == "SymbolArcs" )
                {
                if( count < 9000 )
                    {
                    return false;
                    }
                else
                    {
                    message.Append( Base.Platform.GetString( "Open.Error.3020.Text" ) );
                    }
                }
            else if( func == "Symbols" )
                {
                // 2000 or more symbols or line styles prompt.
                if( count < 2000 )
                    {
                    return false;
                    }
                else
                    {
                    message.Append( Base.Platform.GetString( "Open.Error.4010.Text" ) );
                    }
                }
            else if( func == "LineStyles" )
                {
                if( count < 2000 )
                    {
                    return false;
                    }
                else
                    {
                    message.Append( Base.Platform.GetString( "Open.Error.4020.Text" ) );
                    }
                }
            else
                {
                // Any other name always prompts, with the name itself in the message.
                message.Append( func );
                }

            message.Append( " " );
            message.Append( count.ToString() );
            message.Append( "\n\r\n\r" );
            message.Append( Base.Platform.GetString( "Open.Error.9000.Text" ) );


            bool cancelall = false;
            bool repairFound = false;

            // Yes, No or Cancel, titled with the product name.
            MessageResult result = (MessageResult)MessageBox.AskYesNoCancel(
                message.ToString(), PDN_Resources.GetProductNameBare(), false );

            // Yes turns on recovery mode: RecoverFile is set and RecoveryStep returns to 0.
            if( result == MessageResult.Yes )
                {
                repairFound = msgReturn = true;
                }
            else if( result == MessageResult.Cancel )
                {
                cancelall = true;
                }

            if( repairFound )
                {
                this.RecoverFile = true;
                this.RecoveryStep = 0;
                }
            else if( cancelall )
                {
                // Cancel keeps the prompt text in LastErrorWarning and leaves msgReturn true.
                this.LastErrorWarning = message.ToString();
                }
            else
                {
                // No lets reading go on.
                msgReturn = false;
                }

            return msgReturn;
            }
        }
    }
