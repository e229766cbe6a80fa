/*
 * Checks LaboratoryObservable, a collection of Equipment with change tracking. Adding or removing
 * items sets IsChanged, keeps oldest at the earliest year among non-null items (0 when there is
 * none) and raises PropertyChanged. Watch records the raised property names so tests can count
 * notifications. Further tests cover the Computers and Printers filters, saving to and loading
 * from a temp file with the refusal of types outside ClassLibrary1, and how Equipment and Computer
 * compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClassLibrary1;
using Xunit;

namespace Tests
{
    // A type from outside ClassLibrary1, which Load must refuse.
    [Serializable]
    public class ForeignEquipment : Equipment
    {
    }

    public class LaboratoryTests
    {
        /// <summary>
        /// Subscribes through the INotifyPropertyChanged interface and returns a list that fills,
        /// in order and with duplicates, with each property name the lab raises from then on.
        /// </summary>
        static List<string> Watch(LaboratoryObservable lab)
        {
            var names = new List<string>();
            ((System.ComponentModel.INotifyPropertyChanged)lab).PropertyChanged += (s, e) => names.Add(e.PropertyName);
            return names;
        }

        [Fact]
        public void BuildingALaboratoryTracksItemsOldestAndChanges()
        {
            var lab = new LaboratoryObservable();
            var names = Watch(lab);
            Assert.False(lab.IsChanged);
            Assert.Equal(0, lab.oldest);

            // Adds two printers, ink then laser. The name counts show IsChanged notified twice and
            // oldest only once.
            lab.AddDefaultPrinter();
            Assert.Equal(2, lab.Count);
            Assert.Equal(PrinterType.Ink, ((Printer)lab[0]).type);
            Assert.Equal(PrinterType.Laser, ((Printer)lab[1]).type);
            Assert.True(lab.IsChanged);
            Assert.Equal(2, names.Count(n => n == "IsChanged"));
            Assert.Equal(1, names.Count(n => n == "oldest"));

            lab.AddDefaultComputer();
            lab.AddCustomComputer(new Computer(new Equipment("HP", 1990, "7"), ComputerType.Notebook, 4));
            Assert.Equal(4, lab.Count);
            // 1990 is below the year of every default item, so oldest drops to it.
            Assert.Equal(1990, lab.oldest);
            Assert.Equal("Computer HP 1990 7 Notebook 4", lab[3].ToString());

            // Resets the flag and the recorded names so the asserts below see only what the
            // removal raised.
            lab.IsChanged = false;
            names.Clear();
            lab.Remove_At(3);
            Assert.Equal(3, lab.Count);
            // Removing the 1990 computer lifts oldest back to 2000, the earliest year among the
            // default items left.
            Assert.Equal(2000, lab.oldest);
            Assert.True(lab.IsChanged);
            Assert.Contains("oldest", names);
            Assert.Contains("Count", names);
        }

        [Fact]
        public void OldestSkipsNullItems()
        {
            var lab = new LaboratoryObservable();
            // The collection accepts a null entry, and oldest ignores it, staying 0 as for an
            // empty lab.
            lab.Add(null);
            Assert.Equal(0, lab.oldest);
            lab.AddCustomComputer(new Computer());
            // A parameterless Computer has year 2000, so oldest becomes 2000.
            Assert.Equal(2000, lab.oldest);
        }

        [Fact]
        public void FiltersSeparateComputersFromPrinters()
        {
            var lab = new LaboratoryObservable();
            lab.AddDefaultPrinter();
            lab.AddDefaultComputer();
            lab.Add(new Equipment());

            // The items are printer, printer, computer and plain Equipment. The plain item matches
            // neither filter.
            Assert.Equal(new[] { false, false, true, false }, lab.Select(lab.Computers).ToArray());
            Assert.Equal(new[] { true, true, false, false }, lab.Select(lab.Printers).ToArray());
            // The filters take any object; null and a value that is not Equipment both give false.
            Assert.False(lab.Computers(null));
            Assert.False(lab.Printers("text"));
        }

        [Fact]
        public void SaveThenLoadRestoresTheLaboratory()
        {
            // GetTempFileName creates an empty file, and the finally block deletes it whatever the
            // asserts do.
            string file = Path.GetTempFileName();
            try
            {
                var lab = new LaboratoryObservable { NameLab = "Lab 5", DateLab = new DateTime(2020, 3, 4) };
                lab.AddDefaultPrinter();
                lab.AddCustomComputer(new Computer(new Equipment("Dell", 2015, "12"), ComputerType.Workstation, 16));
                Assert.True(LaboratoryObservable.Save(file, lab));

                LaboratoryObservable loaded = null;
                // Load reports success through its result and hands the restored lab back through
                // ref.
                Assert.True(LaboratoryObservable.Load(file, ref loaded));
                Assert.Equal("Lab 5", loaded.NameLab);
                Assert.Equal(new DateTime(2020, 3, 4), loaded.DateLab);
                Assert.Equal(lab.Select(e => e.ToString()), loaded.Select(e => e.ToString()));
                // Oldest is recomputed for the loaded items: 2000 from the default printers, below
                // Dell's 2015.
                Assert.Equal(2000, loaded.oldest);

                // Change tracking also works on a loaded lab: after a reset, adding an item sets
                // IsChanged again.
                loaded.IsChanged = false;
                loaded.AddDefaultComputer();
                Assert.True(loaded.IsChanged);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void LoadRefusesForeignTypesAndMissingFiles()
        {
            string file = Path.GetTempFileName();
            try
            {
                var lab = new LaboratoryObservable();
                // Save accepts the foreign item; only Load checks the types it reads back.
                lab.Add(new ForeignEquipment());
                Assert.True(LaboratoryObservable.Save(file, lab));
                LaboratoryObservable loaded = new LaboratoryObservable();
                Assert.False(LaboratoryObservable.Load(file, ref loaded));
            }
            finally
            {
                File.Delete(file);
            }
            LaboratoryObservable missing = null;
            // A missing file gives false instead of an exception.
            Assert.False(LaboratoryObservable.Load(Path.Combine(Path.GetTempPath(), "no-such-lab.bin"), ref missing));
        }

        [Fact]
        public void EquipmentOrdersByYearAndComputersByProc()
        {
            // Equipment compares by year only. Names differ, yet equal years give 0.
            Assert.True(new Equipment("A", 1999).CompareTo(new Equipment("B", 2001)) < 0);
            Assert.Equal(0, new Equipment("A", 2001).CompareTo(new Equipment("B", 2001)));
            var slow = new Computer(new Equipment("A", 2020), ComputerType.Desktop, 2);
            var fast = new Computer(new Equipment("B", 1990), ComputerType.Desktop, 8);
            // Between two Computers the last constructor argument decides, so 8 beats 2 despite
            // the older year. Cast to Equipment, the year comparison applies and 1990 is below
            // 2020.
            Assert.True(fast.CompareTo(slow) > 0);
            Assert.True(fast.CompareTo((Equipment)slow) < 0);
            // Equal last arguments give 0 whatever the year and ComputerType.
            Assert.Equal(0, slow.CompareTo(new Computer(new Equipment("C", 1980), ComputerType.Notebook, 2)));
        }
    }
}
