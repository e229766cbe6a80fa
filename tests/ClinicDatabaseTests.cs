/*
 * Exercises the clinic's stored procedures and the fill queries behind its windows against a live
 * database, one table at a time. Each test inserts rows whose names carry a random per-instance
 * tag, reads them back through a fresh DBConnection fill, then updates, searches and deletes them,
 * so lookups by name match only that test's rows. Search imitates a window's filter by appending a
 * where clause to the static query string the fill reads and restoring it afterwards. Builder
 * helpers create the parent rows a record needs, such as an education for a position or a
 * specialty for a doctor, and return their ids.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using ASP;
using Xunit;

namespace Tests
{
    // Runs against the MariaDB that .ci/run starts, through the static connection the windows share,
    // so all database tests sit in this one class and run one after another.
    public class ClinicDatabaseTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own procedures
        /// object and its own tag.
        /// </summary>
        readonly DBProcedures procedures = new DBProcedures();
        /// <summary>
        /// The first 8 hex digits of a GUID, appended to every inserted name so that IdOf's Single
        /// finds exactly one row even when the table already holds rows with the same base name.
        /// </summary>
        readonly string tag = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Runs the given fill on a new DBConnection and keeps the rows whose column equals value.
        /// The match uses object.Equals on boxed values, so value must have the column's runtime
        /// type: an int id matches only a column that holds Int32.
        /// </summary>
        static DataRow[] Fill(Func<DBConnection, DataTable> fill, string column, object value)
        {
            return fill(new DBConnection()).Rows.Cast<DataRow>().Where(r => r[column].Equals(value)).ToArray();
        }

        /// <summary>
        /// Single throws when the value matched no row or several, so a test fails at once if its
        /// tagged name is missing or duplicated.
        /// </summary>
        static int IdOf(Func<DBConnection, DataTable> fill, string column, object value, string idColumn)
        {
            return Convert.ToInt32(Fill(fill, column, value).Single()[idColumn]);
        }

        // The search a window runs: its base query with the where clause it appends.
        static DataRow[] Search(Func<DBConnection, DataTable> fill, Action<string> setQuery, string baseQuery, string where)
        {
            // The caller passes the current static query as baseQuery, so the finally block can
            // put back the unfiltered text.
            setQuery(baseQuery + where);
            try
            {
                return fill(new DBConnection()).Rows.Cast<DataRow>().ToArray();
            }
            finally
            {
                // Restored even when the fill throws, because the query field is static and every
                // later fill would otherwise still run with this where clause.
                setQuery(baseQuery);
            }
        }

        /// <summary>
        /// Each adapter runs one table's fill method and then returns the DataTable field that the
        /// method populates, so Fill, IdOf and Search can take any table as a method group.
        /// </summary>
        static DataTable Dolj(DBConnection c) { c.DoljFill(); return c.dtDolj; }
        static DataTable Obraz(DBConnection c) { c.ObrazFill(); return c.dtObraz; }
        static DataTable Pacient(DBConnection c) { c.PacientFill(); return c.dtPacient; }
        static DataTable Vrach(DBConnection c) { c.VrachFill(); return c.dtVrach; }
        static DataTable Sotr(DBConnection c) { c.SotrFill(); return c.dtSotr; }
        static DataTable Special(DBConnection c) { c.SpecialFill(); return c.dtSpecial; }
        static DataTable TypeZapis(DBConnection c) { c.Type_zapisFill(); return c.dtType_zapis; }
        static DataTable TypePriem(DBConnection c) { c.Type_priemFill(); return c.dtType_priem; }
        static DataTable Zapis(DBConnection c) { c.ZapisFill(); return c.dtZapis; }

        /// <summary>
        /// Inserts an education, then finds its id by looking the row up by its display name.
        /// </summary>
        int NewObraz(string name)
        {
            procedures.spObraz_insert(name);
            return IdOf(Obraz, "Образование", name, "id_obraz");
        }

        /// <summary>
        /// Builds a position with placeholder salary 1000 and hours 40 on a fresh education named
        /// after it, and returns the position's id.
        /// </summary>
        int NewDolj(string name)
        {
            procedures.spDolj_insert(name, 1000, 40, NewObraz("obraz " + name));
            return IdOf(Dolj, "Название должности", name, "id_dolj");
        }

        int NewSpecial(string name)
        {
            procedures.spSpecial_insert(name);
            return IdOf(Special, "Cпециальность", name, "id_special");
        }

        /// <summary>
        /// The first name and patronymic are fixed, and the joined doctor names in the Zapis test
        /// expect exactly these.
        /// </summary>
        int NewVrach(string fam)
        {
            procedures.spVrach_insert(fam, "Ivan", "Petrovich", NewSpecial("spec " + fam));
            return IdOf(Vrach, "Фамилия врача", fam, "id_vrach");
        }

        /// <summary>
        /// The fixed names here are the ones the Zapis test expects in the joined patient name.
        /// </summary>
        int NewPacient(string fam)
        {
            procedures.spPacient_insert(fam, "Anna", "Sergeevna");
            return IdOf(Pacient, "Фамилия", fam, "id_pacient");
        }

        [Fact]
        public void ObrazInsertUpdateDelete()
        {
            // An update must keep the id: the row found under the new name carries the id the old
            // name had.
            int id = NewObraz("Высшее " + tag);
            procedures.spObraz_update(id, "Среднее " + tag);
            Assert.Equal(id, IdOf(Obraz, "Образование", "Среднее " + tag, "id_obraz"));
            procedures.spObraz_delete(id);
            // After the delete, a refilled table holds no row with that id.
            Assert.Empty(Fill(Obraz, "id_obraz", id));
        }

        [Fact]
        public void DoljWindowInsertFillUpdateSearchDelete()
        {
            int obraz = NewObraz("Высшее " + tag);
            procedures.spDolj_insert("Хирург " + tag, 90000, 36, obraz);
            // Rows are read both by index and by column title. Indexes 4 and 5 carry the education
            // id and the education name joined in by the fill.
            var row = Fill(Dolj, "Название должности", "Хирург " + tag).Single();
            int id = Convert.ToInt32(row[0]);
            // Assert.Equal compares the arrays element by element with Equals, so salary and hours
            // must come back as the same boxed int type as the literals.
            Assert.Equal(new object[] { "Хирург " + tag, 90000, 36, obraz, "Высшее " + tag },
                new[] { row[1], row["Зарплата"], row["Часы"], row[4], row[5] });

            // A procedure that fails (the education is still in use) leaves the shared connection closed.
            Assert.ThrowsAny<Exception>(() => procedures.spObraz_delete(obraz));

            // Runs right after the failing delete, showing that the procedures still work on the
            // shared connection.
            procedures.spDolj_update(id, "Терапевт " + tag, 80000, 40, obraz);
            row = Fill(Dolj, "id_dolj", id).Single();
            Assert.Equal("Терапевт " + tag, row[1]);
            Assert.Equal(80000, row[2]);

            // This decoy on the same education must not be returned: the search matches only the
            // renamed position.
            procedures.spDolj_insert("Другая " + tag, 1, 1, obraz);
            string search = "Терапевт " + tag;
            var found = Search(Dolj, q => DBConnection.qrDolj = q, DBConnection.qrDolj, "where " +
                "[name_dolj] like '%" + search + "%'" + " or " + "[zarp_dolj] like '%" + search + "%'" + " or" +
                "[chasi_dolj] like '%" + search + "%'" + " or" + "[obraz] like '%" + search + "%'");
            Assert.Equal(new[] { id }, found.Select(r => Convert.ToInt32(r["id_dolj"])));

            procedures.spDolj_delete(id);
            Assert.Empty(Fill(Dolj, "id_dolj", id));
        }

        [Fact]
        public void PacientWindowInsertFillUpdateSearchDelete()
        {
            procedures.spPacient_insert("Иванова" + tag, "Анна", "Сергеевна");
            var row = Fill(Pacient, "Фамилия", "Иванова" + tag).Single();
            int id = Convert.ToInt32(row["id_pacient"]);
            Assert.Equal("Анна", row[2]);
            Assert.Equal("Сергеевна", row[3]);
            // The fill joins surname, first name and patronymic with single spaces. The tag sits
            // directly on the surname, with no space.
            Assert.Equal("Иванова" + tag + " Анна Сергеевна", row["ФИО пациента"]);

            procedures.spPacient_update(id, "Петрова" + tag, "Анна", "Сергеевна");
            Assert.Equal("Петрова" + tag, Fill(Pacient, "id_pacient", id).Single()[1]);

            // A decoy patient shares the tag but not the searched surname, so only the renamed row
            // matches.
            NewPacient("Сидорова" + tag);
            string search = "Петрова" + tag;
            var found = Search(Pacient, q => DBConnection.qrPacient = q, DBConnection.qrPacient,
                $"where [fam_pacient] like '%{search}%' or [name_pacient] like '%{search}%' or" + $"[otch_pacient] like '%{search}%'");
            Assert.Equal(new[] { id }, found.Select(r => Convert.ToInt32(r[0])));

            procedures.spPacient_delete(id);
            Assert.Empty(Fill(Pacient, "id_pacient", id));
        }

        [Fact]
        public void VrachWindowInsertFillUpdateSearchDelete()
        {
            int special = NewSpecial("Кардиолог " + tag);
            procedures.spVrach_insert("Смирнов" + tag, "Олег", "Иванович", special);
            var row = Fill(Vrach, "Фамилия врача", "Смирнов" + tag).Single();
            int id = Convert.ToInt32(row[0]);
            // Index 4 holds the specialty name and index 5 its id, followed by the joined full
            // name.
            Assert.Equal(new object[] { "Олег", "Иванович", "Кардиолог " + tag, special, "Смирнов" + tag + " Олег Иванович" },
                new[] { row[2], row[3], row[4], row[5], row["ФИО врача"] });

            procedures.spVrach_update(id, "Смирнов" + tag, "Пётр", "Иванович", special);
            Assert.Equal("Пётр", Fill(Vrach, "id_vrach", id).Single()[2]);

            NewVrach("Козлов" + tag);
            string search = "Смирнов" + tag;
            var found = Search(Vrach, q => DBConnection.qrVrach = q, DBConnection.qrVrach, "where [fam_vrach] like '%" + search + "%' or"
                + "[name_vrach] like '%" + search + "%' or" + "[otch_vrach] like '%" + search + "%'");
            Assert.Equal(new[] { id }, found.Select(r => Convert.ToInt32(r["id_vrach"])));

            procedures.spVrach_delete(id);
            Assert.Empty(Fill(Vrach, "id_vrach", id));
        }

        [Fact]
        public void SotrWindowInsertFillUpdateSearchDelete()
        {
            // NewDolj also creates the position's own education row.
            int dolj = NewDolj("Медсестра " + tag);
            procedures.spSotr_insert("Орлова" + tag, "Мария", "Павловна", dolj);
            var row = Fill(Sotr, "Фамилия", "Орлова" + tag).Single();
            int id = Convert.ToInt32(row["id_sotr"]);
            // Index 4 is the position id and index 5 the position name joined in by the fill.
            Assert.Equal(new object[] { "Мария", "Павловна", dolj, "Медсестра " + tag }, new[] { row[2], row[3], row[4], row[5] });

            procedures.spsotr_update(id, "Орлова" + tag, "Мария", "Петровна", dolj);
            Assert.Equal("Петровна", Fill(Sotr, "id_sotr", id).Single()[3]);

            // The decoy employee sits on a different position, so a search by the first position's
            // name must return only Орлова.
            procedures.spSotr_insert("Лебедева" + tag, "Ольга", "Ивановна", NewDolj("Санитар " + tag));
            string search = "Медсестра " + tag;
            var found = Search(Sotr, q => DBConnection.qrSotr = q, DBConnection.qrSotr,
                $"where [fam_sotr] like '%{search}%' or [name_sotr] like '%{search}%' or" + $"[otch_sotr] like '%{search}%' or[name_dolj] like '%{search}%'");
            Assert.Equal(new[] { id }, found.Select(r => Convert.ToInt32(r[0])));

            procedures.spSotr_delete(id);
            Assert.Empty(Fill(Sotr, "id_sotr", id));
        }

        [Fact]
        public void SpecialWindowInsertFillUpdateSearchDelete()
        {
            int id = NewSpecial("Невролог " + tag);
            procedures.spSpecial_update(id, "Окулист " + tag);
            Assert.Equal("Окулист " + tag, Fill(Special, "id_special", id).Single()[1]);

            // A second tagged specialty, which the search by the renamed text must leave out.
            NewSpecial("Хирургия " + tag);
            string search = "Окулист " + tag;
            var found = Search(Special, q => DBConnection.qrSpecial = q, DBConnection.qrSpecial, $"where [name_special] like '%{search}%'");
            Assert.Equal(new[] { id }, found.Select(r => Convert.ToInt32(r[0])));

            procedures.spSpecial_delete(id);
            Assert.Empty(Fill(Special, "id_special", id));
        }

        [Fact]
        public void TypeZapisAndTypePriemWindowsInsertFillUpdateSearchDelete()
        {
            // TypeZapis and TypePriem go through the same cycle: insert, rename, add a decoy,
            // search by the new name, delete.
            procedures.spType_zapis_insert("Первичная " + tag);
            int zapis = IdOf(TypeZapis, "Тип записи", "Первичная " + tag, "id_type_zapis");
            procedures.spType_zapis_update(zapis, "Повторная " + tag);
            procedures.spType_zapis_insert("Иная " + tag);
            var found = Search(TypeZapis, q => DBConnection.qrType_zapis = q, DBConnection.qrType_zapis,
                "where [type_zapis] like '%" + "Повторная " + tag + "%'");
            Assert.Equal(new[] { zapis }, found.Select(r => Convert.ToInt32(r[0])));
            procedures.spType_zapis_delete(zapis);
            Assert.Empty(Fill(TypeZapis, "id_type_zapis", zapis));

            procedures.spType_priem_insert("Платный " + tag);
            int priem = IdOf(TypePriem, "Тип приёма", "Платный " + tag, "id_type_priem");
            procedures.spType_priem_update(priem, "Бесплатный " + tag);
            procedures.spType_priem_insert("Иной " + tag);
            found = Search(TypePriem, q => DBConnection.qrType_priem = q, DBConnection.qrType_priem,
                "where [type_priem] like '%" + "Бесплатный " + tag + "%'");
            Assert.Equal(new[] { priem }, found.Select(r => Convert.ToInt32(r[0])));
            procedures.spType_priem_delete(priem);
            Assert.Empty(Fill(TypePriem, "id_type_priem", priem));
        }

        [Fact]
        public void ZapisWindowInsertFillUpdateSearchDelete()
        {
            // Creates every row that a Zapis row references: a doctor with its specialty, a
            // patient, a TypePriem and a TypeZapis.
            int vrach = NewVrach("Волков" + tag);
            int pacient = NewPacient("Зайцева" + tag);
            procedures.spType_priem_insert("Плановый " + tag);
            int priem = IdOf(TypePriem, "Тип приёма", "Плановый " + tag, "id_type_priem");
            procedures.spType_zapis_insert("Онлайн " + tag);
            int typeZapis = IdOf(TypeZapis, "Тип записи", "Онлайн " + tag, "id_type_zapis");

            // Date and time go in as strings, and the fill returns them as a DateTime in column 1
            // and a TimeSpan in column 2.
            procedures.spZapis_insert("2026-12-18", "14:30", vrach, priem, pacient, typeZapis);
            // The patient is new, so filtering by id_pacient yields exactly this row.
            var row = Fill(Zapis, "id_pacient", pacient).Single();
            int id = Convert.ToInt32(row[0]);
            Assert.Equal(new DateTime(2026, 12, 18), row[1]);
            Assert.Equal(new TimeSpan(14, 30, 0), row[2]);
            Assert.Equal(new object[] { vrach, priem, pacient, typeZapis }, new[] { row[3], row[4], row[5], row[6] });
            // Columns 7 to 10 are display texts the fill joins in. The doctor and patient names
            // end in the fixed names that NewVrach and NewPacient insert.
            Assert.Equal(new object[] { "Волков" + tag + " Ivan Petrovich", "Плановый " + tag, "Зайцева" + tag + " Anna Sergeevna", "Онлайн " + tag },
                new[] { row[7], row[8], row[9], row[10] });

            procedures.spZapis_update(id, "2026-12-19", "09:15", vrach, priem, pacient, typeZapis);
            Assert.Equal(new DateTime(2026, 12, 19), Fill(Zapis, "id_zapis", id).Single()["Дата приёма"]);

            // A second Zapis row with another doctor and patient but the same types, so the search
            // by the first patient's surname must leave it out.
            procedures.spZapis_insert("2026-12-20", "10:00", NewVrach("Другой" + tag), priem, NewPacient("Другая" + tag), typeZapis);
            string search = "Зайцева" + tag;
            var found = Search(Zapis, q => DBConnection.qrZapis = q, DBConnection.qrZapis, "where " +
                "[date_priem] like '%" + search + "%'" + " or " + "[time_priem] like '%" + search + "%'" + " or" +
                "[name_vrach] like '%" + search + "%'" + " or" + "[fam_vrach] like '%" + search + "%'" + " or" +
                "[otch_vrach] like '%" + search + "%'" + " or" + "[type_zapis] like '%" + search + "%'" + " or" +
                "[name_pacient] like '%" + search + "%'" + " or" + "[fam_pacient] like '%" + search + "%'" + " or" +
                "[otch_pacient] like '%" + search + "%'" + " or" + "[type_priem] like '%" + search + "%'");
            Assert.Equal(new[] { id }, found.Select(r => Convert.ToInt32(r[0])));

            procedures.spZapis_delete(id);
            Assert.Empty(Fill(Zapis, "id_zapis", id));
        }

        [Fact]
        public void AuthorizationGivesTheDoctorsIdOrZero()
        {
            int id = NewVrach("Логинов" + tag);
            // Writes the login columns directly through the static connection that the procedures
            // share.
            var setLogin = new SqlCommand("update [dbo].[Vrach] set vrach_login = @login, vrach_password = @password where id_vrach = @id", DBConnection.connection);
            setLogin.Parameters.AddWithValue("@login", "doc" + tag);
            setLogin.Parameters.AddWithValue("@password", "secret");
            setLogin.Parameters.AddWithValue("@id", id);
            // The command needs the connection opened by hand. It is closed again right after, so
            // the shared connection is closed before the Authorization calls.
            DBConnection.connection.Open();
            setLogin.ExecuteNonQuery();
            DBConnection.connection.Close();

            // On a match Authorization returns the doctor's id. A wrong password or null
            // credentials give 0 instead of an exception.
            Assert.Equal(id, procedures.Authorization("doc" + tag, "secret"));
            Assert.Equal(0, procedures.Authorization("doc" + tag, "wrong"));
            Assert.Equal(0, procedures.Authorization(null, null));
        }
    }
}
