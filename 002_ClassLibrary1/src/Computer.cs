/*
 * Adds a ComputerType and an integer Proc to the firm, year and nom it inherits. The copying
 * constructor takes those three from an existing Equipment, and ordering between computers
 * compares only Proc, not year.
 */
using System;

namespace ClassLibrary1
{
    [Serializable]
    public class Computer : Equipment, IComparable<Computer>
    {
        //тип компьютера
        public ComputerType infcomp { get; set; }
        public int Proc { get; set; }

        public Computer(Equipment equip,ComputerType comp, int pr ) : base(equip.firm, equip.year, equip.nom)
        {
            infcomp = comp;
            Proc = pr;
        }

        public Computer() : base("IBM", 2000, "1")
        {
            infcomp = ComputerType.Desktop;
            Proc = 8;
        }

        public override string ToString()
        {
            return "Computer " + base.ToString() + " " + infcomp + " " + Proc;
        }

        public int CompareTo(Computer other)
        {
            return (Proc.CompareTo(other.Proc));
        }
    }
}
