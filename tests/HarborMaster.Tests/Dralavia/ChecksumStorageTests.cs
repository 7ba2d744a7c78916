/*
 * Checks a CRC-32 class and a checksum calculator against the standard check value of the ASCII
 * digits 1 to 9, then a block store that keeps entries by id and optional version, saves them to a
 * file and loads them back. Reads return null for an id never written, for a version other than
 * the stored one, and for an entry too large for the store. File tests use a random name in the
 * temp folder and delete it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace HarborMaster.Tests.Dralavia
{
    public class ChecksumStorageTests
    {
        [Fact]
        public void ChecksumsOfTheStandardCheckInput()
        {
            byte[] data = Encoding.ASCII.GetBytes("123456789");
            CCrc32 crc = new CCrc32();
            crc.update(data);

            // 0xCBF43926 is the standard CRC-32 check value for this input; getCrc returns it as a
            // long.
            Assert.Equal(0xCBF43926L, crc.getCrc());
            // With its flag set, the calculator gives the same standard value as CCrc32.
            Assert.Equal(0xCBF43926u, CChecksumCalculator.Instance.ComputeChecksum(data, true));
            // The calculator's own table uses another polynomial.
            Assert.NotEqual(0xCBF43926u, CChecksumCalculator.Instance.ComputeChecksum(data));
            // The string overload returns the default-table result as an int, here equal to the
            // byte overload's uint result cast to int.
            Assert.Equal((int)CChecksumCalculator.Instance.ComputeChecksum(data), CChecksumCalculator.Instance.ComputeChecksum("123456789"));
        }

        [Fact]
        public void DataStorageWritesBlocksToAFileAndReadsThemBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "dralavia-storage-" + Guid.NewGuid().ToString("N") + ".dat");
            byte[] chained = Enumerable.Range(0, 120).Select(i => (byte)i).ToArray();
            byte[] small = Encoding.UTF8.GetBytes("harbour");
            try
            {
                // 64-byte blocks hold 52 bytes each, so the first entry spans a chain of three.
                CDataStorage storage = new CDataStorage(8, 4, 64);
                // Entry 0 is stored with version 3, so every read of it must ask for version 3.
                storage.WriteDataBlock(0, chained, 3);
                storage.WriteDataBlock(2, small);
                storage.Save(file);

                CDataStorage loaded = new CDataStorage(8, 4, 64);
                loaded.Load(file);
                Assert.Equal(chained, loaded.ReadDataBlock(0, null, 3));
                Assert.Equal(small, loaded.ReadDataBlock(2, null));
                // The stored checksum is the calculator's default-table checksum of all 120 bytes,
                // cast to int.
                Assert.Equal((int)CChecksumCalculator.Instance.ComputeChecksum(chained), loaded.GetDataBlockChecksum(0));
                // Another version than the one written reads as absent.
                Assert.Null(loaded.ReadDataBlock(0, null, 1));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DataStorageReadsAnIdNeverWrittenAsAbsent()
        {
            CDataStorage storage = new CDataStorage(8, 4, 64);
            storage.WriteDataBlock(0, Encoding.UTF8.GetBytes("harbour"));

            Assert.Null(storage.ReadDataBlock(1, null));
        }

        [Fact]
        public void DataStorageSavesANewVersionOfUnchangedData()
        {
            string file = Path.Combine(Path.GetTempPath(), "dralavia-storage-" + Guid.NewGuid().ToString("N") + ".dat");
            byte[] data = Encoding.UTF8.GetBytes("harbour");
            try
            {
                CDataStorage storage = new CDataStorage(8, 4, 64);
                storage.WriteDataBlock(0, data, 1);
                storage.Save(file);
                // The same bytes are written under version 2 and saved over the same file; the
                // load must see version 2, so identical data still gets rewritten.
                storage.WriteDataBlock(0, data, 2);
                storage.Save(file);

                CDataStorage loaded = new CDataStorage(8, 4, 64);
                loaded.Load(file);
                Assert.Equal(data, loaded.ReadDataBlock(0, null, 2));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DataStorageWritingMoreThanItHoldsLeavesTheEntryAbsent()
        {
            // Two 64-byte blocks hold 104 bytes; 120 need a chain of three.
            CDataStorage storage = new CDataStorage(2, 4, 64);
            storage.WriteDataBlock(0, Enumerable.Range(0, 120).Select(i => (byte)i).ToArray());

            // The oversized write leaves nothing readable, and the small write after it still
            // succeeds in the same store.
            Assert.Null(storage.ReadDataBlock(0, null));
            byte[] small = Encoding.UTF8.GetBytes("harbour");
            storage.WriteDataBlock(1, small);
            Assert.Equal(small, storage.ReadDataBlock(1, null));
        }
    }
}
