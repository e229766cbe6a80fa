-- The clinic database for MariaDB, read in sql_mode MSSQL as the app's SQL Server code expects.
-- Load it with: mariadb < clinic.sql
SET sql_mode = 'MSSQL';
CREATE DATABASE IF NOT EXISTS dbo CHARACTER SET utf8mb4;
USE dbo;

CREATE TABLE IF NOT EXISTS Obraz (
    id_obraz int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    obraz varchar(100) NOT NULL
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Special (
    id_special int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    name_special varchar(100) NOT NULL
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Type_priem (
    id_type_priem int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    type_priem varchar(100) NOT NULL
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Type_zapis (
    id_type_zapis int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    type_zapis varchar(100) NOT NULL
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Pacient (
    id_pacient int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    fam_pacient varchar(100) NOT NULL,
    name_pacient varchar(100) NOT NULL,
    otch_pacient varchar(100) NOT NULL
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Dolj (
    id_dolj int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    name_dolj varchar(100) NOT NULL,
    zarp_dolj int NOT NULL,
    chasi_dolj int NOT NULL,
    id_obraz int NOT NULL,
    FOREIGN KEY (id_obraz) REFERENCES Obraz (id_obraz)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Sotr (
    id_sotr int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    fam_sotr varchar(100) NOT NULL,
    name_sotr varchar(100) NOT NULL,
    otch_sotr varchar(100) NOT NULL,
    id_dolj int NOT NULL,
    FOREIGN KEY (id_dolj) REFERENCES Dolj (id_dolj)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Vrach (
    id_vrach int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    fam_vrach varchar(100) NOT NULL,
    name_vrach varchar(100) NOT NULL,
    otch_vrach varchar(100) NOT NULL,
    id_special int NOT NULL,
    vrach_login varchar(100) NULL,
    vrach_password varchar(100) NULL,
    FOREIGN KEY (id_special) REFERENCES Special (id_special)
) ENGINE = InnoDB;

CREATE TABLE IF NOT EXISTS Zapis (
    id_zapis int NOT NULL AUTO_INCREMENT PRIMARY KEY,
    date_priem date NOT NULL,
    time_priem time NOT NULL,
    id_vrach int NOT NULL,
    id_type_priem int NOT NULL,
    id_pacient int NOT NULL,
    id_type_zapis int NOT NULL,
    FOREIGN KEY (id_vrach) REFERENCES Vrach (id_vrach),
    FOREIGN KEY (id_type_priem) REFERENCES Type_priem (id_type_priem),
    FOREIGN KEY (id_pacient) REFERENCES Pacient (id_pacient),
    FOREIGN KEY (id_type_zapis) REFERENCES Type_zapis (id_type_zapis)
) ENGINE = InnoDB;

DELIMITER //

CREATE OR REPLACE PROCEDURE Obraz_Insert(IN obraz varchar(100))
    INSERT INTO Obraz (obraz) VALUES (obraz)//
CREATE OR REPLACE PROCEDURE Obraz_Update(IN id_obraz int, IN obraz varchar(100))
    UPDATE Obraz SET Obraz.obraz = obraz WHERE Obraz.id_obraz = id_obraz//
CREATE OR REPLACE PROCEDURE Obraz_Delete(IN id_obraz int)
    DELETE FROM Obraz WHERE Obraz.id_obraz = id_obraz//

CREATE OR REPLACE PROCEDURE Special_Insert(IN name_special varchar(100))
    INSERT INTO Special (name_special) VALUES (name_special)//
CREATE OR REPLACE PROCEDURE Special_Update(IN id_special int, IN name_special varchar(100))
    UPDATE Special SET Special.name_special = name_special WHERE Special.id_special = id_special//
CREATE OR REPLACE PROCEDURE Special_Delete(IN id_special int)
    DELETE FROM Special WHERE Special.id_special = id_special//

CREATE OR REPLACE PROCEDURE Type_priem_Insert(IN type_priem varchar(100))
    INSERT INTO Type_priem (type_priem) VALUES (type_priem)//
CREATE OR REPLACE PROCEDURE Type_priem_Update(IN id_type_priem int, IN type_priem varchar(100))
    UPDATE Type_priem SET Type_priem.type_priem = type_priem WHERE Type_priem.id_type_priem = id_type_priem//
CREATE OR REPLACE PROCEDURE Type_priem_Delete(IN id_type_priem int)
    DELETE FROM Type_priem WHERE Type_priem.id_type_priem = id_type_priem//

CREATE OR REPLACE PROCEDURE Type_zapis_Insert(IN type_zapis varchar(100))
    INSERT INTO Type_zapis (type_zapis) VALUES (type_zapis)//
CREATE OR REPLACE PROCEDURE Type_zapis_Update(IN id_type_zapis int, IN type_zapis varchar(100))
    UPDATE Type_zapis SET Type_zapis.type_zapis = type_zapis WHERE Type_zapis.id_type_zapis = id_type_zapis//
CREATE OR REPLACE PROCEDURE Type_zapis_Delete(IN id_type_zapis int)
    DELETE FROM Type_zapis WHERE Type_zapis.id_type_zapis = id_type_zapis//

CREATE OR REPLACE PROCEDURE Pacient_Insert(IN fam_pacient varchar(100), IN name_pacient varchar(100), IN otch_pacient varchar(100))
    INSERT INTO Pacient (fam_pacient, name_pacient, otch_pacient) VALUES (fam_pacient, name_pacient, otch_pacient)//
CREATE OR REPLACE PROCEDURE Pacient_Update(IN id_pacient int, IN fam_pacient varchar(100), IN name_pacient varchar(100), IN otch_pacient varchar(100))
    UPDATE Pacient SET Pacient.fam_pacient = fam_pacient, Pacient.name_pacient = name_pacient, Pacient.otch_pacient = otch_pacient WHERE Pacient.id_pacient = id_pacient//
CREATE OR REPLACE PROCEDURE Pacient_Delete(IN id_pacient int)
    DELETE FROM Pacient WHERE Pacient.id_pacient = id_pacient//

CREATE OR REPLACE PROCEDURE Dolj_Insert(IN name_dolj varchar(100), IN zarp_dolj int, IN chasi_dolj int, IN id_obraz int)
    INSERT INTO Dolj (name_dolj, zarp_dolj, chasi_dolj, id_obraz) VALUES (name_dolj, zarp_dolj, chasi_dolj, id_obraz)//
CREATE OR REPLACE PROCEDURE Dolj_Update(IN id_dolj int, IN name_dolj varchar(100), IN zarp_dolj int, IN chasi_dolj int, IN id_obraz int)
    UPDATE Dolj SET Dolj.name_dolj = name_dolj, Dolj.zarp_dolj = zarp_dolj, Dolj.chasi_dolj = chasi_dolj, Dolj.id_obraz = id_obraz WHERE Dolj.id_dolj = id_dolj//
CREATE OR REPLACE PROCEDURE Dolj_Delete(IN id_dolj int)
    DELETE FROM Dolj WHERE Dolj.id_dolj = id_dolj//

CREATE OR REPLACE PROCEDURE Sotr_Insert(IN fam_sotr varchar(100), IN name_sotr varchar(100), IN otch_sotr varchar(100), IN id_dolj int)
    INSERT INTO Sotr (fam_sotr, name_sotr, otch_sotr, id_dolj) VALUES (fam_sotr, name_sotr, otch_sotr, id_dolj)//
CREATE OR REPLACE PROCEDURE Sotr_Update(IN id_sotr int, IN fam_sotr varchar(100), IN name_sotr varchar(100), IN otch_sotr varchar(100), IN id_dolj int)
    UPDATE Sotr SET Sotr.fam_sotr = fam_sotr, Sotr.name_sotr = name_sotr, Sotr.otch_sotr = otch_sotr, Sotr.id_dolj = id_dolj WHERE Sotr.id_sotr = id_sotr//
CREATE OR REPLACE PROCEDURE Sotr_Delete(IN id_sotr int)
    DELETE FROM Sotr WHERE Sotr.id_sotr = id_sotr//

CREATE OR REPLACE PROCEDURE Vrach_Insert(IN fam_vrach varchar(100), IN name_vrach varchar(100), IN otch_vrach varchar(100), IN id_special int)
    INSERT INTO Vrach (fam_vrach, name_vrach, otch_vrach, id_special) VALUES (fam_vrach, name_vrach, otch_vrach, id_special)//
CREATE OR REPLACE PROCEDURE Vrach_Update(IN id_vrach int, IN fam_vrach varchar(100), IN name_vrach varchar(100), IN otch_vrach varchar(100), IN id_special int)
    UPDATE Vrach SET Vrach.fam_vrach = fam_vrach, Vrach.name_vrach = name_vrach, Vrach.otch_vrach = otch_vrach, Vrach.id_special = id_special WHERE Vrach.id_vrach = id_vrach//
CREATE OR REPLACE PROCEDURE Vrach_Delete(IN id_vrach int)
    DELETE FROM Vrach WHERE Vrach.id_vrach = id_vrach//

CREATE OR REPLACE PROCEDURE Zapis_Insert(IN date_priem date, IN time_priem time, IN id_vrach int, IN id_type_priem int, IN id_pacient int, IN id_type_zapis int)
    INSERT INTO Zapis (date_priem, time_priem, id_vrach, id_type_priem, id_pacient, id_type_zapis) VALUES (date_priem, time_priem, id_vrach, id_type_priem, id_pacient, id_type_zapis)//
CREATE OR REPLACE PROCEDURE Zapis_Update(IN id_zapis int, IN date_priem date, IN time_priem time, IN id_vrach int, IN id_type_priem int, IN id_pacient int, IN id_type_zapis int)
    UPDATE Zapis SET Zapis.date_priem = date_priem, Zapis.time_priem = time_priem, Zapis.id_vrach = id_vrach, Zapis.id_type_priem = id_type_priem, Zapis.id_pacient = id_pacient, Zapis.id_type_zapis = id_type_zapis WHERE Zapis.id_zapis = id_zapis//
CREATE OR REPLACE PROCEDURE Zapis_Delete(IN id_zapis int)
    DELETE FROM Zapis WHERE Zapis.id_zapis = id_zapis//

-- The doctor's id for a login and password, or 0 where none matches.
CREATE OR REPLACE FUNCTION Vrach(vrach_login varchar(100), vrach_password varchar(100)) RETURNS int
    READS SQL DATA
    RETURN COALESCE((SELECT Vrach.id_vrach FROM Vrach
        WHERE Vrach.vrach_login = vrach_login AND Vrach.vrach_password = vrach_password LIMIT 1), 0)//

DELIMITER ;
