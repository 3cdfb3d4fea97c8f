/*
 * Checks INI.WriteIni, ReadIni and DeleteSection against CalvoVel.ini in the program's base
 * folder. Each test starts with no file, writes a few values and reads them back, including keys
 * that were never written.
 */
using System;
using System.IO;
using Xunit;

namespace CalvoVel.Tests
{
    // The settings file is one per program folder, so these tests share it and run in order.
    public class INITests
    {
        public INITests()
        {
            // xUnit builds a new instance for every test, so this runs before each one;
            // File.Delete does not throw when the file is absent.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CalvoVel.ini"));
        }

        [Fact]
        public void A_written_value_reads_back_and_overwriting_one_key_keeps_the_others()
        {
            INI.WriteIni("section2", "key2", "COM3");
            INI.WriteIni("section2", "key3", "115200");
            INI.WriteIni("section2", "key4", "RMDS-101");

            INI.WriteIni("section2", "key3", "9600");

            Assert.Equal("COM3", INI.ReadIni("section2", "key2"));
            Assert.Equal("9600", INI.ReadIni("section2", "key3"));
            Assert.Equal("RMDS-101", INI.ReadIni("section2", "key4"));
        }

        [Fact]
        public void A_missing_file_section_or_key_reads_empty()
        {
            // This read happens before any file exists.
            Assert.Equal("", INI.ReadIni("section1", "key1"));

            INI.WriteIni("section2", "key3", "115200");

            // Here the file and section2 exist, but section1 and key4 do not.
            Assert.Equal("", INI.ReadIni("section1", "key1"));
            Assert.Equal("", INI.ReadIni("section2", "key4"));
        }

        [Fact]
        public void DeleteSection_removes_that_section_only()
        {
            INI.WriteIni("section1", "key1", "2026年12月14日");
            INI.WriteIni("section2", "key3", "115200");
            // key1 appears again in another section, so the delete has to go by section, not by
            // key name.
            INI.WriteIni("section3", "key1", "x");

            INI.DeleteSection("section2");

            Assert.Equal("", INI.ReadIni("section2", "key3"));
            Assert.Equal("2026年12月14日", INI.ReadIni("section1", "key1"));
            Assert.Equal("x", INI.ReadIni("section3", "key1"));
        }
    }
}
