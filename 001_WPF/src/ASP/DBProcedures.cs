/*
 * Wraps the create, update and delete stored procedures for several tables, plus one login check,
 * behind plain C# methods. Every public method drives the single command held in the class. It
 * first calls commandConfig to point the command at a stored procedure and empty its parameters,
 * then adds named parameters from its arguments. It then calls commandExecute, which opens the
 * connection obtained from DBConnection, runs the procedure and closes the connection again.
 * Authorization follows the same open-run-close shape but switches the command to a text query and
 * reads back one scalar value. The change methods return nothing, so failures reach callers only
 * as exceptions.
 */
using System.Data;
using System.Windows;
using System.Data.SqlClient;

namespace ASP
{
    public class DBProcedures
    {
        /// <summary>
        /// Created once per DBProcedures instance and bound to the connection reached through
        /// DBConnection.connection. Every method overwrites this command's type, text and
        /// parameters, so one call must finish before the next starts on the same instance.
        /// </summary>
        SqlCommand command = new SqlCommand("", DBConnection.connection);

        /// <summary>
        /// Prepares the shared command for a stored procedure; for example, config "Dolj_Insert"
        /// gives the text [dbo].[Dolj_Insert]. Clearing the parameters keeps values added by the
        /// previous call from being sent again, so callers add their own parameters only after this
        /// runs.
        /// </summary>
        private void commandConfig(string config)
        {
            // Set again on every call because Authorization leaves the command in Text mode.
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = "[dbo].[" + config + "]";
            command.Parameters.Clear();
        }

        // Runs the configured procedure; the shared connection is closed even when it fails.
        private void commandExecute()
        {
            // The connection is opened here on every execution and left closed afterwards, because
            // ADO.NET refuses to open a connection that is already open.
            DBConnection.connection.Open();
            try
            {
                // The affected-row count is discarded, so an update or delete that matches no row
                // completes with no sign to the caller.
                command.ExecuteNonQuery();
            }
            finally
            {
                DBConnection.connection.Close();
            }
        }

        /// <summary>
        /// Every procedure wrapper keeps this order: configure, add parameters, execute. Parameters
        /// added before commandConfig would be lost to its Clear. AddWithValue infers each SQL type
        /// from the C# type, so ints go as int and strings as nvarchar, and the names must match
        /// the procedure's parameter names.
        /// </summary>
        public void spDolj_insert(string name_dolj, int zarp_dolj, int chasi_dolj, int id_obraz)
        {
            commandConfig("Dolj_Insert");
            
            command.Parameters.AddWithValue("@name_dolj", name_dolj);
            command.Parameters.AddWithValue("@zarp_dolj", zarp_dolj);
            command.Parameters.AddWithValue("@chasi_dolj", chasi_dolj);
            command.Parameters.AddWithValue("@id_obraz", id_obraz);

            commandExecute();
        }

        /// <summary>
        /// Update wrappers send the same values as the matching insert, with the row's id parameter
        /// added in front.
        /// </summary>
        public void spDolj_update(int id_dolj, string name_dolj, int zarp_dolj, int chasi_dolj, int id_obraz)
        {
            commandConfig("Dolj_Update");

            command.Parameters.AddWithValue("@id_dolj", id_dolj);
            command.Parameters.AddWithValue("@name_dolj", name_dolj);
            command.Parameters.AddWithValue("@zarp_dolj", zarp_dolj);
            command.Parameters.AddWithValue("@chasi_dolj", chasi_dolj);
            command.Parameters.AddWithValue("@id_obraz", id_obraz);

            commandExecute();
        }

        /// <summary>
        /// Delete wrappers send only the id parameter.
        /// </summary>
        public void spDolj_delete(int id_dolj)
        {
            commandConfig("Dolj_Delete");

            command.Parameters.AddWithValue("@id_dolj", id_dolj);

            commandExecute();
        }

        /// <summary>
        /// date_priem and time_priem are sent as text, so their format must be one the procedure's
        /// parameters accept; the four ids are sent as ints.
        /// </summary>
        public void spZapis_insert(string date_priem, string time_priem, int id_vrach, int id_type_priem, int id_pacient, int id_type_zapis)
        {
            commandConfig("Zapis_Insert");

            command.Parameters.AddWithValue("@date_priem", date_priem);
            command.Parameters.AddWithValue("@time_priem", time_priem);
            command.Parameters.AddWithValue("@id_vrach", id_vrach);
            command.Parameters.AddWithValue("@id_type_priem", id_type_priem);
            command.Parameters.AddWithValue("@id_pacient", id_pacient);
            command.Parameters.AddWithValue("@id_type_zapis", id_type_zapis);

            commandExecute();
        }

        public void spZapis_update(int id_zapis, string date_priem, string time_priem, int id_vrach, int id_type_priem, int id_pacient, int id_type_zapis)
        {
            commandConfig("Zapis_Update");

            command.Parameters.AddWithValue("@id_zapis", id_zapis);
            command.Parameters.AddWithValue("@date_priem", date_priem);
            command.Parameters.AddWithValue("@time_priem", time_priem);
            command.Parameters.AddWithValue("@id_vrach", id_vrach);
            command.Parameters.AddWithValue("@id_type_priem", id_type_priem);
            command.Parameters.AddWithValue("@id_pacient", id_pacient);
            command.Parameters.AddWithValue("@id_type_zapis", id_type_zapis);

            commandExecute();
        }

        public void spZapis_delete(int id_zapis)
        {
            commandConfig("Zapis_Delete");

            command.Parameters.AddWithValue("@id_zapis", id_zapis);

            commandExecute();
        }

        public void spType_zapis_insert(string type_zapis)
        {
            commandConfig("Type_zapis_Insert");

            command.Parameters.AddWithValue("@type_zapis", type_zapis);

            commandExecute();
        }

        public void spType_zapis_update(int id_type_zapis, string type_zapis)
        {
            commandConfig("Type_zapis_Update");

            command.Parameters.AddWithValue("@id_type_zapis", id_type_zapis);
            command.Parameters.AddWithValue("@type_zapis", type_zapis);

            commandExecute();
        }

        public void spType_zapis_delete(int id_type_zapis)
        {
            commandConfig("Type_zapis_Delete");

            command.Parameters.AddWithValue("@id_type_zapis", id_type_zapis);

            commandExecute();
        }

        public void spObraz_insert(string obraz)
        {
            commandConfig("Obraz_Insert");

            command.Parameters.AddWithValue("@obraz", obraz);

            commandExecute();
        }

        public void spObraz_update(int id_obraz,string obraz)
        {
            commandConfig("Obraz_Update");

            command.Parameters.AddWithValue("@id_obraz", id_obraz);
            command.Parameters.AddWithValue("@obraz", obraz);

            commandExecute();
        }

        public void spObraz_delete(int id_obraz)
        {
            commandConfig("Obraz_Delete");

            command.Parameters.AddWithValue("@id_obraz", id_obraz);

            commandExecute();
        }

        public void spSotr_insert(string fam_sotr, string name_sotr, string otch_sotr, int id_dolj)
        {
            commandConfig("Sotr_Insert");

            command.Parameters.AddWithValue("@fam_sotr", fam_sotr);
            command.Parameters.AddWithValue("@name_sotr", name_sotr);
            command.Parameters.AddWithValue("@otch_sotr", otch_sotr);
            command.Parameters.AddWithValue("@id_dolj", id_dolj);

            commandExecute();
        }

        /// <summary>
        /// Spelled with a lower-case s, unlike its siblings, so callers must use this exact name.
        /// </summary>
        public void spsotr_update(int id_sotr, string fam_sotr, string name_sotr, string otch_sotr, int id_dolj)
        {
            commandConfig("Sotr_Update");

            command.Parameters.AddWithValue("@id_sotr", id_sotr);
            command.Parameters.AddWithValue("@fam_sotr", fam_sotr);
            command.Parameters.AddWithValue("@name_sotr", name_sotr);
            command.Parameters.AddWithValue("@otch_sotr", otch_sotr);
            command.Parameters.AddWithValue("@id_dolj", id_dolj);

            commandExecute();
        }

        public void spSotr_delete(int id_sotr)
        {
            commandConfig("Sotr_Delete");

            command.Parameters.AddWithValue("@id_sotr", id_sotr);

            commandExecute();
        }

        public void spPacient_insert(string fam_pacient, string name_pacient, string otch_pacient)
        {
            commandConfig("Pacient_Insert");

            command.Parameters.AddWithValue("@fam_pacient", fam_pacient);
            command.Parameters.AddWithValue("@name_pacient", name_pacient);
            command.Parameters.AddWithValue("@otch_pacient", otch_pacient);

            commandExecute();
        }

        public void spPacient_update(int id_pacient, string fam_pacient, string name_pacient, string otch_pacient)
        {
            commandConfig("Pacient_Update");

            command.Parameters.AddWithValue("@id_pacient", id_pacient);
            command.Parameters.AddWithValue("@fam_pacient", fam_pacient);
            command.Parameters.AddWithValue("@name_pacient", name_pacient);
            command.Parameters.AddWithValue("@otch_pacient", otch_pacient);

            commandExecute();
        }

        public void spPacient_delete(int id_pacient)
        {
            commandConfig("Pacient_Delete");

            command.Parameters.AddWithValue("@id_pacient", id_pacient);

            commandExecute();
        }

        public void spSpecial_insert(string name_special)
        {
            commandConfig("Special_Insert");

            command.Parameters.AddWithValue("@name_special", name_special);

            commandExecute();
        }

        public void spSpecial_update(int id_special, string name_special)
        {
            commandConfig("Special_Update");

            command.Parameters.AddWithValue("@id_special", id_special);
            command.Parameters.AddWithValue("@name_special", name_special);

            commandExecute();
        }

        public void spSpecial_delete(int id_special)
        {
            commandConfig("Special_Delete");

            command.Parameters.AddWithValue("@id_special", id_special);

            commandExecute();
        }

        public void spType_priem_insert(string type_priem)
        {
            commandConfig("Type_priem_Insert");

            command.Parameters.AddWithValue("@type_priem", type_priem);

            commandExecute();
        }

        public void spType_priem_update(int id_type_priem,string type_priem)
        {
            commandConfig("Type_priem_Update");

            command.Parameters.AddWithValue("@id_type_priem", id_type_priem);
            command.Parameters.AddWithValue("@type_priem", type_priem);

            commandExecute();
        }

        public void spType_priem_delete(int id_type_priem)
        {
            commandConfig("Type_priem_Delete"); 

            command.Parameters.AddWithValue("@id_type_priem", id_type_priem);

            commandExecute();
        }

        public void spVrach_insert(string fam_vrach, string name_vrach, string otch_vrach, int id_special)
        {
            commandConfig("Vrach_Insert");

            command.Parameters.AddWithValue("@fam_vrach", fam_vrach);
            command.Parameters.AddWithValue("@name_vrach", name_vrach);
            command.Parameters.AddWithValue("@otch_vrach", otch_vrach);
            command.Parameters.AddWithValue("@id_special", id_special);

            commandExecute();
        }

        public void spVrach_update(int id_vrach, string fam_vrach, string name_vrach, string otch_vrach, int id_special)
        {
            commandConfig("Vrach_Update");

            command.Parameters.AddWithValue("@id_vrach", id_vrach);
            command.Parameters.AddWithValue("@fam_vrach", fam_vrach);
            command.Parameters.AddWithValue("@name_vrach", name_vrach);
            command.Parameters.AddWithValue("@otch_vrach", otch_vrach);
            command.Parameters.AddWithValue("@id_special", id_special);

            commandExecute();
        }

        public void spVrach_delete(int id_vrach)
        {
            commandConfig("Vrach_Delete");

            command.Parameters.AddWithValue("@id_vrach",id_vrach);

            commandExecute();
        }

        /// <summary>
        /// Asks the scalar function [dbo].[Vrach] for a value matching the login and password and
        /// returns it as an int; for example, a result of 5 becomes "5" and then 5.
        /// </summary>
        public int Authorization(string vrach_login, string vrach_password)
        {
            // Text mode is set directly rather than through commandConfig, which would force
            // StoredProcedure and wrap the whole query in brackets.
            command.CommandType = CommandType.Text;

            command.CommandText = "Select [dbo].[Vrach](@vrach_login, @vrach_password)";
            command.Parameters.Clear();
            // Nulls become DBNull because a parameter whose Value is null is not sent at all,
            // while DBNull sends SQL NULL to the function.
            command.Parameters.AddWithValue("@vrach_login", (object)vrach_login ?? System.DBNull.Value);
            command.Parameters.AddWithValue("@vrach_password", (object)vrach_password ?? System.DBNull.Value);

            // Declared outside the try block so the value can be returned after finally has closed
            // the connection.
            int ID;
            DBConnection.connection.Open();
            try
            {
                // A SELECT of a scalar function yields one row, so ExecuteScalar gives the value
                // or DBNull. A DBNull result becomes an empty string here, and Convert.ToInt32
                // then throws FormatException, which reaches the caller after the connection is
                // closed.
                ID = System.Convert.ToInt32(command.ExecuteScalar().ToString());
            }
            finally
            {
                DBConnection.connection.Close();
            }

            return ID;
        }
    }
}
