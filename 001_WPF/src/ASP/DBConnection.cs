/*
 * Keeps one shared static connection, one SELECT string per table that joins lookup tables and
 * gives columns display captions, and one DataTable per query on each instance. Every XxxFill
 * method passes its table and query to dtFill, which empties the table and refills it through a
 * new adapter on the shared connection. The query strings are public and not readonly, so whatever
 * text they hold when a fill runs decides what that fill loads.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace ASP
{
    /// <summary>
    /// The clinic database's connection, the windows' base queries and the tables they fill.
    /// A base query ends in a space and has no WHERE, so a window can append its search to it.
    /// </summary>
    public class DBConnection
    {
        // The connection string comes from the CLINIC_CONNECTION_STRING environment variable.
        public static SqlConnection connection = new SqlConnection(
            Environment.GetEnvironmentVariable("CLINIC_CONNECTION_STRING")
            ?? "Server=localhost;Database=dbo;User ID=clinic;Password=clinic");

        /// <summary>
        /// Keeps [Dolj].[id_obraz] beside the joined caption, so each row carries both the key and
        /// its text. The inner join drops any Dolj row whose id_obraz has no matching Obraz row.
        /// </summary>
        public static string qrDolj = "Select [id_dolj], [name_dolj] as [Название должности], [zarp_dolj] as [Зарплата], " +
            "[chasi_dolj] as [Часы], [Dolj].[id_obraz], [obraz] as [Образование] " +
            "from [dbo].[Dolj] join [dbo].[Obraz] on [Obraz].[id_obraz] = [Dolj].[id_obraz] ";
        /// <summary>
        /// Private, unlike the other queries, so outside code can reach it only through ObrazFill.
        /// </summary>
        private static string qrObraz = "Select [id_obraz], [obraz] as [Образование] from [dbo].[Obraz] ";
        /// <summary>
        /// The last column joins the three name parts with single spaces: parts A, B and C give "A
        /// B C".
        /// </summary>
        public static string qrPacient = "Select [id_pacient], [fam_pacient] as [Фамилия], [name_pacient] as [Имя], " +
            "[otch_pacient] as [Отчество], concat([fam_pacient], ' ', [name_pacient], ' ', [otch_pacient]) as [ФИО пациента] " +
            "from [dbo].[Pacient] ";
        public static string qrVrach = "Select [id_vrach], [fam_vrach] as [Фамилия врача], [name_vrach] as [Имя], " +
            "[otch_vrach] as [Отчество], [name_special] as [Специальность], [Vrach].[id_special], " +
            "concat([fam_vrach], ' ', [name_vrach], ' ', [otch_vrach]) as [ФИО врача] " +
            "from [dbo].[Vrach] join [dbo].[Special] on [Special].[id_special] = [Vrach].[id_special] ";
        /// <summary>
        /// Like qrDolj, keeps [Sotr].[id_dolj] next to the position name, and drops any staff row
        /// whose position row is missing.
        /// </summary>
        public static string qrSotr = "Select [id_sotr], [fam_sotr] as [Фамилия], [name_sotr] as [Имя], " +
            "[otch_sotr] as [Отчество], [Sotr].[id_dolj], [name_dolj] as [Должность] " +
            "from [dbo].[Sotr] join [dbo].[Dolj] on [Dolj].[id_dolj] = [Sotr].[id_dolj] ";
        public static string qrSpecial = "Select [id_special], [name_special] as [Cпециальность] from [dbo].[Special] ";
        public static string qrType_zapis = "Select [id_type_zapis], [type_zapis] as [Тип записи] from [dbo].[Type_zapis] ";
        public static string qrType_priem = "Select [id_type_priem], [type_priem] as [Тип приёма] from [dbo].[Type_priem] ";
        /// <summary>
        /// Four inner joins, so an appointment appears only when its doctor, visit type, patient
        /// and record type rows all exist. Each id is kept beside its display text.
        /// </summary>
        public static string qrZapis = "Select [id_zapis], [date_priem] as [Дата приёма], [time_priem] as [Время приёма], " +
            "[Zapis].[id_vrach], [Zapis].[id_type_priem], [Zapis].[id_pacient], [Zapis].[id_type_zapis], " +
            "concat([fam_vrach], ' ', [name_vrach], ' ', [otch_vrach]) as [Врач], [type_priem] as [Тип приёма], " +
            "concat([fam_pacient], ' ', [name_pacient], ' ', [otch_pacient]) as [Пациент], [type_zapis] as [Тип записи] " +
            "from [dbo].[Zapis] join [dbo].[Vrach] on [Vrach].[id_vrach] = [Zapis].[id_vrach] " +
            "join [dbo].[Type_priem] on [Type_priem].[id_type_priem] = [Zapis].[id_type_priem] " +
            "join [dbo].[Pacient] on [Pacient].[id_pacient] = [Zapis].[id_pacient] " +
            "join [dbo].[Type_zapis] on [Type_zapis].[id_type_zapis] = [Zapis].[id_type_zapis] ";

        /// <summary>
        /// The tables belong to the instance, while the connection and queries are static. Two
        /// DBConnection objects therefore share the queries but fill separate tables.
        /// </summary>
        public DataTable dtDolj = new DataTable("Dolj");
        public DataTable dtObraz = new DataTable("Obraz");
        public DataTable dtPacient = new DataTable("Pacient");
        public DataTable dtVrach = new DataTable("Vrach");
        public DataTable dtSotr = new DataTable("Sotr");
        public DataTable dtSpecial = new DataTable("Special");
        public DataTable dtType_zapis = new DataTable("Type_zapis");
        public DataTable dtType_priem = new DataTable("Type_priem");
        public DataTable dtZapis = new DataTable("Zapis");

        // Refills the table from scratch, so a second fill does not repeat the rows.
        private void dtFill(DataTable table, string query)
        {
            table.Clear();
            // If the query fails, the exception leaves here with the table already emptied by
            // Clear.
            new SqlDataAdapter(query, connection).Fill(table);
        }

        /// <summary>
        /// Each wrapper only pairs a table with its query. A new table needs a field, a query
        /// string and a wrapper like these.
        /// </summary>
        public void DoljFill() { dtFill(dtDolj, qrDolj); }
        public void ObrazFill() { dtFill(dtObraz, qrObraz); }
        public void PacientFill() { dtFill(dtPacient, qrPacient); }
        public void VrachFill() { dtFill(dtVrach, qrVrach); }
        public void SotrFill() { dtFill(dtSotr, qrSotr); }
        public void SpecialFill() { dtFill(dtSpecial, qrSpecial); }
        public void Type_zapisFill() { dtFill(dtType_zapis, qrType_zapis); }
        public void Type_priemFill() { dtFill(dtType_priem, qrType_priem); }
        public void ZapisFill() { dtFill(dtZapis, qrZapis); }
    }
}
