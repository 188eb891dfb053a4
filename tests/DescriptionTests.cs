using System;
using System.IO;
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
                lRead.ReadFromFile(lFile);
                lRead.ReadFromFile(lFile);
                Kernel.Description.Attribute lLength = lRead.Entities["Pipe"].Attributes["Length"];
                Assert.Equal("Length", lLength.Domain.Code);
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
    }
}
