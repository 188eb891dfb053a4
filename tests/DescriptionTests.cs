/*
 * Tests reading and writing the model description file. One test writes the model read by
 * Program.ReadModel to a temporary file and reads it back. The other edits a copy of Pipes.xml to
 * add Russian names and checks which names are used under each UI culture. Both delete the
 * temporary file, and the second restores the thread's UI culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Example;
using Kernel.Description;
using Xunit;

namespace Kernel.Tests
{
    public class DescriptionTests
    {
        [Fact]
        public void ReadFromFileReadsTheDefaultDescriptionFirstAndWriteFileReadsBack()
        {
            // The default description comes first, so UnitSystem is marked Default while the
            // application's Pipe is not.
            DataModel lModel = Program.ReadModel();
            Assert.True(lModel.Entities["UnitSystem"].Default);
            Assert.False(lModel.Entities["Pipe"].Default);
            Assert.Equal("Pipes", lModel.Code);
            Assert.Equal(1, lModel.Entities["Measure"].outRS.IndexOf("Measure_MU"));

            string lFile = Path.GetTempFileName();
            try
            {
                lModel.WriteFile(lFile);
                DataModel lRead = new DataModel();
                // Reading the same file twice into one model must not duplicate anything: the
                // relationship count still equals the source's.
                lRead.ReadFromFile(lFile);
                lRead.ReadFromFile(lFile);
                Kernel.Description.Attribute lLength = lRead.Entities["Pipe"].Attributes["Length"];
                Assert.Equal("Length", lLength.Domain.Code);
                // Check data values are kept as strings, so the bound reads back as "1000".
                Assert.Equal("1000", lLength.Checks["LengthBounds"].Data["MaxValue"]);
                Assert.Equal(2, lRead.Entities["Pipe"].Attributes["Kind"].ValueList.Length);
                Assert.Equal(eSortType.Index, lRead.Entities["Section"].SortType);
                Assert.Equal("Material", lRead.RelationShips["Pipe_Material"].Entity_1.Code);
                Assert.Equal(new Version(1, 0, 0, 0), lRead.DataSourceVersion);
                Assert.Equal(lModel.RelationShips.Count, lRead.RelationShips.Count);
            }
            finally
            {
                File.Delete(lFile);
            }
        }

        [Fact]
        public void NamesReadInTheInterfaceLanguageAreWrittenBesideTheDefaultOnes()
        {
            string lFile = Path.GetTempFileName();
            CultureInfo lCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // The edits add Russian names to Pipe and to the Steel label, and drop ValueType
                // from attributes declared as mandatory strings. Coating's name is still read as
                // not binary after that.
                File.WriteAllText(lFile, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Pipes.xml"))
                    .Replace("Name=\"Pipe\"", "Name=\"Pipe\" Name.Ru=\"Труба\"").Replace("Label=\"Steel\"", "Label=\"Steel\" Label.Ru=\"Сталь\"")
                    .Replace("ValueType=\"String\" Mandatory=\"true\" />", "Mandatory=\"true\" />"));
                // Under a ru-RU UI culture the ".Ru" labels are read in place of the default ones.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru-RU");
                DataModel lModel = new DataModel();
                lModel.ReadFromFile(lFile);
                Assert.Equal("Сталь", lModel.Entities["Pipe"].Attributes["Kind"].ValueList[0].Label);
                Assert.False(lModel.Entities["Coating"].Attributes["Name"].IsBinaryData);
                // The Russian name survives a write and a read under the same culture.
                lModel.WriteFile(lFile);
                lModel.ReadFromFile(lFile);
                Assert.Equal("Труба", lModel.Entities["Pipe"].Name);
                // Back in the original culture the same file yields the default names, so the
                // localized ones were written beside them.
                Thread.CurrentThread.CurrentUICulture = lCulture;
                lModel.ReadFromFile(lFile);
                Assert.Equal("Pipe", lModel.Entities["Pipe"].Name);
                Assert.Equal("Steel", lModel.Entities["Pipe"].Attributes["Kind"].ValueList[0].Label);
            }
            finally
            {
                // The UI culture belongs to the thread, so it is restored even when an assertion
                // fails.
                Thread.CurrentThread.CurrentUICulture = lCulture;
                File.Delete(lFile);
            }
        }
    }
}
