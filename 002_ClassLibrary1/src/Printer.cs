/*
 * Equipment subclass that adds a PrinterType and the col flag, copying firm, year and nom from a
 * given Equipment. It inherits the year-based ordering from Equipment.
 */
using System;

namespace ClassLibrary1
{
    [Serializable]
    public class Printer : Equipment
    {
        public PrinterType type { get; set; }

        public bool col { get; set; }

        public Printer(Equipment equip, PrinterType type, bool col) : base(equip.firm, equip.year, equip.nom)
        {
            this.type = type;
            this.col = col;
        }

        public override string ToString()
        {
            return "Printer " + base.ToString()+" " + type +" "+col;
        }
    }
}
