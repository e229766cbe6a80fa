/*
 * Base record of firm, year and nom that Computer and Printer extend. The constructor's optional
 * arguments let it serve as a parameterless one, the text form joins the fields with spaces, and
 * ordering compares year only.
 */
using System;

namespace ClassLibrary1
{
    [Serializable]
    public class Equipment : IComparable<Equipment>
    {
        public string firm { get; set; }
        public int year { get; set; }
        public string nom { get; set; }

        public Equipment(string firm = "IBM", int year = 2000, string nom = "1")
        {
            this.firm = firm;
            this.year = year;
            this.nom = nom;
        }

        public override string ToString()
        {
            return firm+" " + year + " " + nom;
        }

        public int CompareTo(Equipment other)
        {
            return year.CompareTo(other.year);
        }
    }
}
