/*
 * Tests measures, units, domains and unit systems on a fresh database. Feet creates and saves a
 * unit system that shows the Length domain, code 1000 here, in feet. A second manager activates
 * that saved system and checks conversions both ways: values are stored in metres and shown or
 * typed in feet. Further tests check the measure data read from the database and the rules of unit
 * system entries.
 */
using System;
using Kernel.Data;
using Xunit;

namespace Kernel.Tests
{
    /// <summary>Job 8: measures, units, domains and the active unit system</summary>
    public class UnitSystemTests
    {
        /// <summary>A saved unit system showing lengths in feet with the given decimals</summary>
        private static UnitSystem Feet(DataManager aManager, short aDecimals)
        {
            UnitSystem lSystem = (UnitSystem)aManager.GetObjects("DM_UnitSystems").New();
            lSystem.SetValue("Name", "Imperial");
            DomainInUS lLength = lSystem.GetDomainInUS("Length");
            // The second unit variant of the entry's link is picked. Later assertions read its
            // abbreviation as "ft".
            lLength.MeasureUnit = (MeasureUnit)lLength.GetLink(1).GetVariants()[1];
            lLength.SetValue("Decimals", aDecimals);
            // Saving lets a second manager on the file read the system.
            aManager.Save();
            return lSystem;
        }

        [Fact]
        public void AValueStoredInMetresIsShownAndTypedInFeet()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                DMObject lPipe = lDatabase.NewPipe("P1");
                Feet(lManager, 2);
                using (DataManager lOther = lDatabase.Open())
                {
                    int lChanged = 0;
                    lOther.UnitSystemChanged += (s, e) => lChanged++;
                    lOther.UnitSystem = (UnitSystem)lOther.GetObjects("DM_UnitSystems").First;
                    // Assigning the active system raises UnitSystemChanged exactly once.
                    Assert.Equal(1, lChanged);
                    DMObject lRead = lOther.GetObjects("Pipes").First;
                    // 10 m / 0.3048 = 32.808, shown with 2 decimals as 32.81. Passing true returns
                    // the stored 10 m.
                    Assert.Equal(32.81, lRead.GetValue("Length"));
                    Assert.Equal(10.0, lRead.GetValue("Length", true));
                    Assert.Equal((32.81).ToString("n2"), lRead.GetAsString("Length"));
                    Assert.Equal("ft", lOther.GetMUAbreviation(1000));
                    Assert.Equal("Length (ft)", lRead.Descriptor.Attributes["Length"].GetNameWithMU(lOther));
                    Assert.Equal(32.81, lRead.Descriptor.PropertyCollection["Length"].GetValue(lRead));
                    // Both overloads sum in the shown unit, 32.81 for the one pipe.
                    Assert.Equal(new object[] { 32.81, 32.81 }, new[] { lOther.GetObjects("Pipes").Sum("Length", false), lOther.GetObjects("Pipes").Sum("Length", 0, 0, false) });
                    Assert.Equal("Length (ft):", new Kernel.Edit.CustomForm { DataManager = lOther }.BuildString("Length", 1000, true));
                    // Typed values are in feet: 100 ft × 0.3048 = 30.48 m stored.
                    lRead.SetValue("Length", 100.0);
                    Assert.Equal(30.48, (double)lRead.GetValue("Length", true), 9);
                    // The message states the upper bound in feet: 1000 m / 0.3048 = 3280.84, so
                    // 4000 ft is refused.
                    Assert.Contains(string.Format(Resource.cs_fmt_LessOrEqualThan, 3280.84), Assert.Throws<CheckException>(() => lRead.SetValue("Length", 4000.0)).Message);
                    // In unit 3 a foot is 304.8, as the next test shows, so 100 ft gives 30480.
                    Assert.Equal(30480.0, lRead.GetDouble("Length", 3L).Value, 6);
                }
            }
        }

        [Fact]
        public void MeasuresUnitsAndDomainsComeFromTheDatabase()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                Measure lLength = (Measure)lManager.Measures.First;
                Assert.Equal("Length", lLength.Name);
                // Length has 3 units, and unit 2 is the foot.
                Assert.Equal(3, lLength.MeasureUnits.Count);
                MeasureUnit lFoot = (MeasureUnit)lLength.MeasureUnits.GetObject(2);
                Assert.Equal("foot (ft)", lFoot.GetValue("FullName"));
                Assert.Equal("m", ((MeasureUnit)lLength.GetLink("Measure_Base").Object).Abbreviaty);
                Domain lDomain = lManager.GetDomain(1000);
                Assert.Same(lLength, lDomain.Measure);
                Assert.Equal("m", lDomain.BaseMU.Abbreviaty);
                // _Domain is the model's Length domain description.
                Assert.Same(lManager.DataModel.Domains["Length"], lDomain._Domain);
                Assert.Equal(0.3048, lFoot.ToBase(1), 9);
                Assert.Equal(1, lFoot.FromBase(0.3048), 9);
                // One unit 2 becomes 304.8 of unit 3, and 304.8 of unit 3 turns back into 1.
                Assert.Equal(304.8, Calculator.ConvertValue(lManager, 1, 2, 3, 1), 9);
                Assert.Equal(1, Calculator.ConvertValue(lManager, 1, 3, 2, 304.8), 9);
            }
        }

        [Fact]
        public void AUnitSystemHasOneEntryPerDomainAndTheActiveOneStays()
        {
            using (TestDatabase lDatabase = new TestDatabase())
            {
                DataManager lManager = lDatabase.Manager;
                UnitSystem lSystem = Feet(lManager, 3);
                // The model has only the Length domain, so the system has one entry.
                Assert.Equal(1, lSystem.Domains.Count);
                Assert.Equal("Length", lSystem.GetDomainInUS(1000).Domain.ToString());
                // Entries can neither be added nor deleted by hand.
                Assert.Throws<ObjectListCustomException>(() => lSystem.Domains.New());
                Assert.Throws<ObjectDeleteException>(() => lSystem.Domains.First.Delete());
                DomainInUS lEntry = lSystem.GetDomainInUS(1000);
                // Without a domain the unit link has no variants. Undo restores the domain.
                lEntry.Domain = null;
                Assert.Empty(lEntry.GetLink("DUS_MU").GetVariants());
                lManager.Modifications.Undo();

                UnitSystem lCopy = (UnitSystem)lManager.GetObjects("DM_UnitSystems").New();
                lSystem.CopyTo(lCopy, true);
                // The copied name gets a trailing space appended.
                Assert.Equal("Imperial ", lCopy.GetValue("Name"));
                Assert.Equal(3, lCopy.GetDomainInUS(1000).Decimals);
                Assert.Equal("ft", lCopy.GetDomainInUS(1000).MeasureUnit.Abbreviaty);
                lManager.Save();

                using (DataManager lOther = lDatabase.Open())
                {
                    UnitSystem lRead = (UnitSystem)lOther.GetObjects("DM_UnitSystems").First;
                    Assert.Equal("ft", lRead.GetDomainInUS(1000).MeasureUnit.Abbreviaty);
                    Assert.Equal(3, lRead.GetDomainInUS(1000).Decimals);
                    lOther.UnitSystem = lRead;
                    // The active unit system cannot be deleted. The copy, last in the list, can
                    // be.
                    Assert.Throws<ObjectCustomException>(() => lRead.Delete());
                    lOther.GetObjects("DM_UnitSystems").Last.Delete();
                    lOther.Save();
                }
                // After Save, one system and its one entry remain in the tables.
                Assert.Equal(1, lDatabase.Count("EX_UNIT_SYSTEM"));
                Assert.Equal(1, lDatabase.Count("EX_DOMAIN_IN_US"));
            }
        }
    }
}
