using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Save file layout: a header area of 16 bytes per id padded to a multiple of RawBlockSize,
/// followed by fixed-size blocks, each with a 12-byte prefix and a payload; a header points to the
/// first block of a chain linked by NextBlockIdx.
/// </summary>
public class CDataStorage
{
    public CDataStorage()
    {
        // Defaults: 8192-byte blocks, 128 blocks, 32 ids.
        Init(8192, 128, 32);
    }

    public CDataStorage(int _NumBlocks, int _NumBlockIds, int _RawBlockSize)
    {
        // The public argument order differs from Init's order, so arguments are reordered here.
        Init(_RawBlockSize, _NumBlocks, _NumBlockIds);
    }

    private void Init(int _RawBlockSize, int _NumBlocks, int _NumBlockIds)
    {
        RawBlockSize = _RawBlockSize;
        m_iNumBlocks = _NumBlocks;
        m_iNumBlockIds = _NumBlockIds;
        // Each raw block reserves 12 bytes for flags and length, checksum and next index; with
        // 8192 that leaves 8180 bytes of payload.
        m_RawDataLength = RawBlockSize - 12;
        // Rounds the header area up to a multiple of RawBlockSize, which only works when
        // RawBlockSize is a power of two; 32 ids * 16 = 512 becomes 8192 with 8192-byte blocks.
        m_HeaderOffset = m_iNumBlockIds * 16 + (RawBlockSize - 1) & ~(RawBlockSize - 1);

        string _InitString = "CDataSave Init()\nSettings:\n";
        _InitString += "Max:\t\t" + m_iNumBlockIds + " BlockIds\n";
        _InitString += "Max:\t\t" + m_iNumBlocks + " Blocks with " + m_RawDataLength + "Bytes\n";
        _InitString += "Max netto capacity:\t" + m_iNumBlocks * m_RawDataLength + "Bytes (" + ((m_iNumBlocks * m_RawDataLength) / 1024) + "kByte) \n";
        _InitString += "Max savegame size:\t" + (m_HeaderOffset + m_iNumBlocks * RawBlockSize) + "Bytes (" + (m_HeaderOffset + m_iNumBlocks * RawBlockSize) / 1024 + "kBytes";
        LogDebug(_InitString);

        m_BlockList = new CDataBlock[m_iNumBlocks];

        m_HeaderList = new CDataHeader[m_iNumBlockIds];
        for (int i = 0; i < m_iNumBlockIds; i++)
            m_HeaderList[i] = new CDataHeader();
        for (int i = 0; i < m_iNumBlocks; i++)
            m_BlockList[i] = new CDataBlock();
    }

    #region constants/class definitions/private vars

    private int RawBlockSize;

    private int m_iNumBlocks;
    private int m_iNumBlockIds;
    private int m_RawDataLength;
    private int m_HeaderOffset;

    private CDataBlock[] m_BlockList;
    private CDataHeader[] m_HeaderList;
    #endregion

    #region public interface
    /// <summary>
    /// Loads the Storage from a file.
    /// </summary>
    /// <param name="_Filename"></param>
    public void Load(string _Filename)
    {
        // OpenOrCreate means a missing file is created empty, and loading it leaves default
        // headers.
        FileStream fs = new FileStream(_Filename, FileMode.OpenOrCreate, FileAccess.Read);

        if (fs != null)
        {
            Load(fs);
            fs.Close();
        }

    }

    /// <summary>
    /// prints out the usage statistics of the storage
    /// </summary>
    public void PrintUsageStatistics()
    {

        int i;
        int numIds = 0;
        int numFullBlocks = 0;
        int numPartBlocks = 0;
        int numBytes = 0;
        for (i = 0; i < m_HeaderList.Length; i++)
        {
            if (m_HeaderList[i].BlockIdx >= 0)
            {
                numIds++;
                numBytes += m_HeaderList[i].Length;
            }
        }
        for (i = 0; i < m_BlockList.Length; i++)
        {
            if (m_BlockList[i].Length > 0)
            {
                if (m_BlockList[i].Length == m_RawDataLength)
                    numFullBlocks++;
                else
                    numPartBlocks++;

            }
        }

        string s = "Used " + numIds + " of " + m_HeaderList.Length + " available ids\n";
        s += "Used " + (numFullBlocks + numPartBlocks) + " of " + m_iNumBlocks + " available blocks (partly: " + numPartBlocks + " full: " + numFullBlocks + ")\n";
        s += "Stored: " + numBytes + "Bytes userdata\n";
        LogDebug(s);
    }

    /// <summary>
    /// Saves the Storage to a file.
    /// </summary>
    /// <param name="_Filename"></param>
    public void Save(string _Filename)
    {
        Save(_Filename, false);
    }

    /// <summary>
    /// Saves the Storage to a file. You can force to overwrite unchanged blocks (checksum) bytes.
    /// </summary>
    /// <param name="_Filename"></param>
    public void Save(string _Filename, bool _bForceWriteUnchanged)
    {
        FileStream fs = new FileStream(_Filename, FileMode.OpenOrCreate, FileAccess.ReadWrite);

        if (fs != null)
        {
            Save(fs, _bForceWriteUnchanged);
            fs.Close();
        }
    }

    /// <summary>
    /// Loads the Storage from a Stream.
    /// </summary>
    /// <param name="_stream"></param>
    public void Load(Stream _stream)
    {
        // Headers are read in order from offset 0, each 16 bytes.
        _stream.Position = 0;

        //header block index
        int i = 0;
        //all headers
        for (i = 0; i < m_HeaderList.Length; i++)
        {
            m_HeaderList[i] = CDataHeader.BuildFromStream(_stream);
        }
        //all blocks
        for (i = 0; i < m_HeaderList.Length; i++)
        {
            //for each header load all data
            int BlockIdx = m_HeaderList[i].BlockIdx;
            int pBlockIdx = -1;
            int numSteps = 0;

            // Stops on an out-of-range index, a block linking to itself, or after as many steps as
            // there are blocks, so a corrupt chain cannot loop forever.
            while (BlockIdx >= 0 && BlockIdx < m_BlockList.Length && BlockIdx != pBlockIdx && numSteps++ < m_BlockList.Length)
            {
                _stream.Position = m_HeaderOffset + BlockIdx * RawBlockSize;
                m_BlockList[BlockIdx] = CDataBlock.BuildFromStream(_stream, m_RawDataLength);

                pBlockIdx = BlockIdx;
                BlockIdx = m_BlockList[BlockIdx].NextBlockIdx;
            }
        }

        // The result is ignored, so inconsistencies are only logged.
        VerifyHeaderLists();
    }

    /// <summary>
    /// Saves the Storage to a Stream. You can force to overwrite unchanged blocks (checksum) bytes.
    /// </summary>
    /// <param name="_stream"></param>
    public void Save(Stream _stream, bool _bForceWriteUnchanged)
    {

        //header block index
        int i;
        int j;

        //helper array to save i/o
        bool[] bHasChanged = new bool[m_HeaderList.Length];

        //write headers
        _stream.Position = 0;
        for (i = 0; i < m_HeaderList.Length; i++)
        {
            // Every header is written when forced; otherwise only those flagged as changed.
            bHasChanged[i] = m_HeaderList[i].HasChanged ? true : _bForceWriteUnchanged;
            if (bHasChanged[i])
            {
                // Header i always sits at i * 16, regardless of earlier skipped headers.
                _stream.Position = i * 16;
                m_HeaderList[i].SetHasChanged(false);
                m_HeaderList[i].WriteToStream(_stream);
            }
        }

        //write blocks
        for (j = 0; j < m_HeaderList.Length; j++)
        {
            // Blocks are only visited through chains of changed headers, so a changed block in an
            // unchanged header's chain is not written.
            if (bHasChanged[j])
            {
                i = m_HeaderList[j].BlockIdx;

                int PBlockIdx = -1;

                // Only a chain linking a block to itself is caught; a longer cycle would loop
                // here.
                while (i >= 0 && i != PBlockIdx)
                {
                    //load block struct (for each datablock is one)
                    CDataBlock B = m_BlockList[i];
                    if (B.HasChanged || _bForceWriteUnchanged)
                    {
                        B.SetHasChanged(false);
                        _stream.Position = m_HeaderOffset + i * RawBlockSize;
                        B.WriteToStream(_stream);
                    }

                    PBlockIdx = i;
                    i = B.NextBlockIdx;

                }
            }
        }
    }

    /// <summary>
    /// Clears the whole storage.
    /// </summary>
    public void ClearAll()
    {
        int i;
        for (i = 0; i < m_HeaderList.Length; i++)
            ClearBlock(i);
    }

    /// <summary>
    /// Clears a block to be empty.
    /// </summary>
    /// <param name="_BlockId"></param>
    public void ClearBlock(int _BlockId)
    {

        // Walks the whole chain and marks each block unused, so the blocks can be reused by
        // GetNextFreeBlock.
        if (m_HeaderList[_BlockId].BlockIdx >= 0)
        {
            CDataBlock dblock = m_BlockList[m_HeaderList[_BlockId].BlockIdx];
            CDataBlock prevblock = null;
            while (dblock != null)
            {
                prevblock = dblock;
                // The next block is fetched before Clear resets NextBlockIdx.
                dblock = GetNextBlock(dblock);

                prevblock.Clear();
            }
        }
        m_HeaderList[_BlockId].Clear();
    }

    /// <summary>
    /// Writes a blockdata block to the storage.
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    public void WriteDataBlock(int _BlockId, byte[] _Data)
    {
        WriteDataBlock(_BlockId, _Data, 0);
    }

    /// <summary>
    /// Writes a blockdata block to the storage.
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    /// <param name="_Version">The version of the datablock (external version control))</param>
    public void WriteDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        CDataHeader header = GetHeaderEntry(_BlockId);
        CDataBlock first = PrepareBlocksAndGetFirst(header);
        if (first == null)
            return;

        // A shorter write does not release surplus blocks left over from an earlier, longer chain.
        if (header.Length != _Data.Length || header.Version != _Version)
            header.SetHasChanged(true);
        header.SetLength(_Data.Length);
        header.Version = _Version;

        CDataBlock curblock = first;
        // Even empty data writes the first block, so every written id owns at least one block.
        int startidx = curblock.WriteData(_Data, 0, m_RawDataLength);
        if (curblock.HasChanged)
            header.SetHasChanged(true);

        while (startidx < header.Length)
        {
            // Reuses the existing link where there is one, otherwise takes a fresh block; a full
            // store drops the entry, which then reads as absent, rather than keep part of the data.
            int nextIdx = curblock.NextBlockIdx >= 0 ? curblock.NextBlockIdx : GetNextFreeBlock();
            if (nextIdx < 0)
            {
                ClearBlock(_BlockId);
                return;
            }
            curblock.NextBlockIdx = nextIdx;
            curblock = m_BlockList[curblock.NextBlockIdx];
            startidx = curblock.WriteData(_Data, startidx, m_RawDataLength);

            if (curblock.HasChanged)
                header.SetHasChanged(true);
        }

        // The header checksum covers the whole payload but is only recomputed when some block
        // changed.
        if (header.HasChanged)
            header.Checksum = (int)CChecksumCalculator.Instance.ComputeChecksum(_Data);

    }

    /// <summary>
    /// Reads a block of data from the storage with version 0.
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data)
    {
        return ReadDataBlock(_BlockId, _Data, 0);
    }

    /// <summary>
    /// Reads a block of data from the storage.
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <param name="_Data"></param>
    /// <param name="_Version">external version</param>
    /// <returns></returns>
    public byte[] ReadDataBlock(int _BlockId, byte[] _Data, int _Version)
    {
        CDataHeader header = GetHeaderEntry(_BlockId);

        // A version mismatch returns null instead of data, so callers treat null as stale or
        // absent.
        if (header.Version != _Version)
        {
            _Data = null;
            return _Data;
        }

        if (header.BlockIdx < 0)
            return null;

        CDataBlock block = GetFirstBlock(header);
        CDataBlock block2 = block;

        // A caller buffer is reused when large enough, and then bytes past header.Length keep
        // their old content.
        if (_Data == null || _Data.Length < header.Length)
            _Data = new byte[header.Length];


        // read first block which could contain less than current m_RawDataLength
        int idx = block2.ReadData(ref _Data, 0, m_RawDataLength);
        // Follows the chain until header.Length bytes have been copied.
        while (idx < header.Length)
        {
            CDataBlock block1 = block2;
            int l = block1.NextBlockIdx;
            block2 = m_BlockList[l];
            idx = block2.ReadData(ref _Data, idx, m_RawDataLength);
        }

        return _Data;
    }

    /// <summary>
    /// Returns the stored checksum of the datablock.
    /// </summary>
    /// <param name="_BlockId"></param>
    /// <returns></returns>
    public int GetDataBlockChecksum(int _BlockId)
    {

        // Negative ids are not checked and throw.
        if (_BlockId < m_HeaderList.Length)
            return m_HeaderList[_BlockId].Checksum;
        else
            return 0;
    }

    #endregion

    #region private interfaces/functions

    /// <summary>
    /// First-fit linear scan; the found block is marked used at once so repeated calls return
    /// distinct blocks.
    /// </summary>
    private int GetNextFreeBlock()
    {
        for (int i = 0; i < m_iNumBlocks; i++)
        {
            if (m_BlockList[i].Unused())
            {
                m_BlockList[i].SetUnused(false);
                return i;
            }
        }
        LogError("No more free blocks available");

        return -1;
    }

    private CDataHeader GetHeaderEntry(int _BlockId)
    {
        return m_HeaderList[_BlockId];
    }

    private CDataBlock GetFirstBlock(CDataHeader _Header)
    {
        return m_BlockList[_Header.BlockIdx];
    }

    private CDataBlock PrepareBlocksAndGetFirst(CDataHeader _Header)
    {
        CDataBlock first = null;
        // A header with no chain gets a fresh first block; on failure null is returned.
        if (_Header.BlockIdx < 0)
        {
            int start = GetNextFreeBlock();
            if (start < 0)
            {
                LogError("No more free blocks available");
                return null;
            }

            first = m_BlockList[start];
            _Header.BlockIdx = start;
            return first;
        }

        first = m_BlockList[_Header.BlockIdx];

        return first;

    }

    private CDataBlock GetNextBlock(CDataBlock _CurrentBlock)
    {
        if (_CurrentBlock != null && _CurrentBlock.NextBlockIdx >= 0)
        {
            if (_CurrentBlock.NextBlockIdx < m_BlockList.Length)
                return m_BlockList[_CurrentBlock.NextBlockIdx];
            LogError("Error no such block idx!: " + _CurrentBlock.NextBlockIdx);
        }

        return null;
    }

    /// <summary>
    /// Reports ids sharing a first block, blocks sharing a successor, and used blocks that no chain
    /// reaches; only the first two affect the return value.
    /// </summary>
    private bool VerifyHeaderLists()
    {

        int i;
        int blockIdx;
        bool bResult = true;

        //check header validity
        Dictionary<int, int> headerIdxs = new Dictionary<int, int>(m_HeaderList.Length);
        for (i = 0; i < m_HeaderList.Length; i++)
        {
            if (m_HeaderList[i].BlockIdx != -1)
            {
                if (headerIdxs.ContainsKey(m_HeaderList[i].BlockIdx))
                {
                    CDralaviaDebug.LogError("Header(" + i + ") First Block index double entry: Index: " + m_HeaderList[i].BlockIdx + " already in headeridx: " + headerIdxs[m_HeaderList[i].BlockIdx]);
                    bResult = false;
                }
                else
                    headerIdxs[m_HeaderList[i].BlockIdx] = i;
            }
        }

        Dictionary<int, int> blockIdxs = new Dictionary<int, int>(m_BlockList.Length);
        for (i = 0; i < m_BlockList.Length; i++)
        {
            if (m_BlockList[i].NextBlockIdx != -1)
            {
                if (blockIdxs.ContainsKey(m_BlockList[i].NextBlockIdx))
                {
                    CDralaviaDebug.LogError("Block(" + i + ") Next Block index double entry: Index: " + m_BlockList[i].NextBlockIdx + " already in blockidx: " + blockIdxs[m_BlockList[i].NextBlockIdx]);
                    bResult = false;
                }
                else
                    blockIdxs[m_BlockList[i].NextBlockIdx] = i;
            }
        }

        Dictionary<int, System.Object> foundInHeaderSet = new Dictionary<int, object>(m_BlockList.Length);

        // fill set with every blockidx containing valid data
        for (i = 0; i < m_BlockList.Length; i++)
        {
            if (!m_BlockList[i].Unused())
            {
                foundInHeaderSet.Add(i, null);
            }
        }

        //remove all indexes from set which are referenced by headers or blocks
        for (int j = 0; j < m_HeaderList.Length; j++)
        {
            blockIdx = m_HeaderList[j].BlockIdx;
            int pBlockIdx = -1;
            int numSteps = 0;

            // Uses the same loop guards as Load so that bad links cannot hang verification.
            while (blockIdx >= 0 && blockIdx < m_BlockList.Length && blockIdx != pBlockIdx && numSteps++ < m_BlockList.Length)
            {
                // remove from set
                foundInHeaderSet.Remove(blockIdx);

                // goto next block
                pBlockIdx = blockIdx;
                blockIdx = m_BlockList[blockIdx].NextBlockIdx;
            }
        }

        //everything left in the set is wrong!
        foreach (int blockNotReferenced in foundInHeaderSet.Keys)
            CDralaviaDebug.LogError("BlockIdx : " + blockNotReferenced + " seems not to be references by any header or other block");

        return bResult;
    }

    private static void LogDebug(string _s)
    {
        CDralaviaDebug.Log(_s);
    }

    /// <summary>
    /// Adds usage statistics to every instance-level error to show how full the store was.
    /// </summary>
    private void LogError(string _s)
    {
        LogErrorS(_s);
        PrintUsageStatistics();
    }

    private static void LogErrorS(string s)
    {
        CDralaviaDebug.LogError(s);
    }
    #endregion

    #region inner classes

    /// <summary>
    /// One fixed-size slot; flags and length share one int, so lengths must stay below 0x10000000.
    /// </summary>
    private sealed class CDataBlock
    {
        /// <summary>
        /// 4-bytes: upper bits are flags (0x20000000=Unused, 0x40000000=HasChanged), the lower 28 bits hold the content length
        /// </summary>
        private int m_FlagsAndContentLength;

        /// <summary>
        /// 4-bytes: service data to recognize if resaving the save is necessary
        /// </summary>
        internal int Checksum;

        /// <summary>
        /// 4-bytes: index of the next block in the chain, -1 if none
        /// </summary>
        internal int NextBlockIdx;

        /// <summary>
        /// Serialized blockdata - no Header, 12 bytes are reserved for block-link and flags
        /// </summary>
        internal byte[] Data;

        internal CDataBlock()
        {
            NextBlockIdx = -1;
            // New blocks start unused and changed, so a full save writes them and allocation may
            // take them.
            SetUnused(true);
            SetHasChanged(true);
        }

        // returns the length of the content
        internal int Length
        {
            get { return m_FlagsAndContentLength & 0x0fffffff; }
        }

        // writes the length-value of the content
        internal void SetLength(int l)
        {
            // Keeps only the Unused and HasChanged flag bits and replaces the rest with the
            // length.
            m_FlagsAndContentLength = l | (m_FlagsAndContentLength & 0x20000000) | (m_FlagsAndContentLength & 0x40000000);
        }

        internal bool HasChanged
        {
            get { return (m_FlagsAndContentLength & 0x40000000) != 0; }
        }

        internal void SetHasChanged(bool _b)
        {
            if (_b)
                m_FlagsAndContentLength |= 0x40000000;
            else
                m_FlagsAndContentLength &= ~0x40000000;
        }

        internal bool Unused()
        {
            return (m_FlagsAndContentLength & 0x20000000) != 0;
        }

        internal void SetUnused(bool _b)
        {
            if (_b)
                m_FlagsAndContentLength |= 0x20000000;
            else
                m_FlagsAndContentLength &= ~0x20000000;
        }

        internal void WriteToStream(Stream _stream)
        {
            _stream.Write(BitConverter.GetBytes(m_FlagsAndContentLength), 0, 4);
            _stream.Write(BitConverter.GetBytes(Checksum), 0, 4);
            _stream.Write(BitConverter.GetBytes(NextBlockIdx), 0, 4);
            // Only Length payload bytes are written; the rest of the raw slot on disk keeps older
            // bytes.
            if (Length > 0)
                _stream.Write(Data, 0, Length);
        }

        internal static CDataBlock BuildFromStream(Stream _stream, int _bufferSize)
        {
            CDataBlock block = new CDataBlock();

            byte[] buffer = new byte[12];
            // A short read leaves a fresh unused block with no link.
            if (_stream.Read(buffer, 0, 12) == 12)
            {
                block.m_FlagsAndContentLength = BitConverter.ToInt32(buffer, 0);
                block.Checksum = BitConverter.ToInt32(buffer, 4);
                block.NextBlockIdx = BitConverter.ToInt32(buffer, 8);

                // An oversized length is treated as corrupt and cleared to 0 instead of
                // overrunning the buffer.
                if (block.Length > _bufferSize)
                {
                    LogErrorS("Error creating CDataBlock");
                    block.SetLength(0);
                }
                else if (block.Length > 0)
                {
                    block.Data = new byte[_bufferSize];
                    if (_stream.Read(block.Data, 0, block.Length) != block.Length)
                        LogErrorS("Error creating CDataBlock");
                }
            }
            return block;
        }

        // returns new Dataindex
        internal int WriteData(byte[] source, int dataindex, int _BufferSize)
        {

            if (Data == null)
                Data = new byte[_BufferSize];

            int numRemaining = Math.Min(source.Length - dataindex, _BufferSize);
            if (numRemaining != Length)
                SetHasChanged(true);
            SetLength(numRemaining);

            Buffer.BlockCopy(source, dataindex, Data, 0, numRemaining);

            int oldChecksum = Checksum;
            // The checksum covers the whole buffer including stale tail bytes, so change detection
            // may flag a block whose visible content is unchanged.
            Checksum = (int)CChecksumCalculator.Instance.ComputeChecksum(Data);

            if (oldChecksum != Checksum)
                SetHasChanged(true);

            dataindex += numRemaining;
            return dataindex;
        }

        // returns new Dataindex
        internal int ReadData(ref byte[] dest, int dataindex, int _BufferSize)
        {

            int numRemaining = Math.Min(Math.Min(dest.Length - dataindex, _BufferSize), Length);
            // Reading also overwrites the stored length, clamped to it and to what fits in dest.
            SetLength(numRemaining);

            if (numRemaining == 0)
                return dataindex;

            Buffer.BlockCopy(Data, 0, dest, dataindex, numRemaining);

            dataindex += numRemaining;
            return dataindex;
        }

        internal void Clear()
        {
            NextBlockIdx = -1;
            SetLength(0);
            SetUnused(true);
            SetHasChanged(true);

            Checksum = 0;
        }
    }

    /// <summary>
    /// 16-byte index entry, written as flags and length, first block, version and checksum.
    /// </summary>
    private sealed class CDataHeader
    {
        /// <summary>
        /// Each header points to the beginning of the block chain
        /// </summary>
        public int BlockIdx;

        /// <summary>
        /// External version of the stored data
        /// </summary>
        public int Version;

        /// <summary>
        /// Each header is equipped with a checksum
        /// </summary>
        public int Checksum;

        /// <summary>
        /// The flag 0x40000000 is HasChanged, the remaining bits hold the content length
        /// </summary>
        private int m_FlagsAndContentLength;

        internal CDataHeader()
        {
            BlockIdx = -1;
            m_FlagsAndContentLength = 0;
            SetHasChanged(true);
        }

        internal int Length
        {
            // Masks only the HasChanged bit, so any other high bits would count as length.
            get { return m_FlagsAndContentLength & ~0x40000000; }
        }

        internal void SetLength(int _Length)
        {
            m_FlagsAndContentLength = _Length | (m_FlagsAndContentLength & 0x40000000);
        }

        internal bool HasChanged
        {
            get { return (m_FlagsAndContentLength & 0x40000000) != 0; }
        }

        internal void SetHasChanged(bool _b)
        {
            if (_b)
                m_FlagsAndContentLength |= 0x40000000;
            else
                m_FlagsAndContentLength &= ~0x40000000;
        }

        internal void WriteToStream(Stream _stream)
        {
            _stream.Write(BitConverter.GetBytes(m_FlagsAndContentLength), 0, 4);
            _stream.Write(BitConverter.GetBytes(BlockIdx), 0, 4);
            _stream.Write(BitConverter.GetBytes(Version), 0, 4);
            _stream.Write(BitConverter.GetBytes(Checksum), 0, 4);
        }

        internal static CDataHeader BuildFromStream(Stream _stream)
        {
            CDataHeader header = new CDataHeader();

            byte[] buffer = new byte[16];
            if (_stream.Read(buffer, 0, 16) == 16)
            {
                header.m_FlagsAndContentLength = BitConverter.ToInt32(buffer, 0);
                header.BlockIdx = BitConverter.ToInt32(buffer, 4);
                header.Version = BitConverter.ToInt32(buffer, 8);
                header.Checksum = BitConverter.ToInt32(buffer, 12);
            }

            return header;
        }

        internal void Clear()
        {
            BlockIdx = -1;
            m_FlagsAndContentLength = 0;
            SetHasChanged(true);
            Checksum = 0;
        }

    }
    #endregion
}
