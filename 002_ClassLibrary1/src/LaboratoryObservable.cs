/*
 * Holds an observable collection of Equipment items with a lab name and date, and tracks whether
 * its contents changed. Each add or remove raises CollectionChanged, whose handler sets IsChanged.
 * The helper methods also announce the computed oldest property, because nothing else reports it.
 * Save writes the whole object with BinaryFormatter, and Load reads it back through a nested
 * binder that rejects types outside a fixed list, then attaches the change handler again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ClassLibrary1
{
    [Serializable]
    public class LaboratoryObservable : ObservableCollection<Equipment>
    {
        //свойста для общей инфы
        private String nameLab;
        public String NameLab
        {
            get { return nameLab; }
            set {
                nameLab = value;
                // The value is stored before the notice so that listeners read the new name.
                OnPropertyChanged(new PropertyChangedEventArgs("NameLab"));
            }
        }

        private DateTime dateLab;
        public DateTime DateLab
        {
            get { return dateLab; }
            set {
                dateLab = value;
                OnPropertyChanged(new PropertyChangedEventArgs("DateLab"));
            }
        }

        //свойства
        public int oldest
        {
            get
            {
                // 0 means no year has been found yet, so the first non-null item always sets min,
                // and the result is 0 for an empty or all-null collection; with years 2040 then
                // 2000 the result is 2000.
                int min = 0;
                foreach (Equipment t in this)
                {
                    if (t != null)
                        if (min == 0 || t.year < min)
                            min = t.year;
                }
                return min;
            }
        }
        //изменения
        private bool chang = false;
        /// <summary>
        /// The setter raises the notice on every assignment, even an unchanged one; Save does not
        /// reset the flag.
        /// </summary>
        public bool IsChanged { get { return chang; } set { chang = value;
                OnPropertyChanged(new PropertyChangedEventArgs("IsChanged"));
            } }
        //обработчик событий 
        public LaboratoryObservable()
        {
            // Add, Remove, insert and replace all raise CollectionChanged, so this wiring makes
            // any content change set IsChanged.
            CollectionChanged += LaboratoryObservable_CollectionChanged;
        }
        private void LaboratoryObservable_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            IsChanged = true;
        }
        //удаление по индексу 
        public void Remove_At(int index)
        {
            RemoveAt(index);
            // oldest is computed, so its change has to be announced by hand; an out-of-range index
            // throws in RemoveAt before this line runs.
            OnPropertyChanged(new PropertyChangedEventArgs("oldest"));
        }
        //добавление принтеров
        public void AddDefaultPrinter()
        {
            // Adds two items with years 2000 and 2040, so CollectionChanged fires twice before the
            // single oldest notice.
            Add(new Printer(new Equipment("IBM", 2000, "1"), PrinterType.Ink, true));
            Add(new Printer(new Equipment("IBM", 2040, "1"), PrinterType.Laser, true));
            OnPropertyChanged(new PropertyChangedEventArgs("oldest"));
        }
        //добавление компьютеров
        public void AddDefaultComputer()
        {
            Add(new Computer(new Equipment("IBM", 2000, "1"), ComputerType.Desktop, 2));
            OnPropertyChanged(new PropertyChangedEventArgs("oldest"));
        }

        public void AddCustomComputer(Computer computer)
        {
            Add(computer);
            OnPropertyChanged(new PropertyChangedEventArgs("oldest"));
        }

        //фильтрация компьютеров
        public bool Computers(System.Object item)
        {
            // Returns true only for a Computer or a subclass of it; null and any other item give
            // false.
            Computer computer = item as Computer;
            if (computer != null)
                return true;
            return false;
        }
        //фильтрация принтеров
        public bool Printers(System.Object item)
        {
            Printer printer = item as Printer;
            if (printer != null)
                return true;
            return false;
        }
        //методы сохранения и загрузки
        //сериализация
        public static bool Save(string filename, LaboratoryObservable labObs)
        {
            FileStream fs = null;
            bool rez = false;
            try
            {
                // File.Create overwrites an existing file of that name.
                fs = File.Create(filename);
                BinaryFormatter formatter = new BinaryFormatter();
                // Writes the name, the date, the IsChanged flag and the fields of each item, so
                // every item type needs [Serializable].
                formatter.Serialize(fs, labObs);
                rez = true;
            }
            catch (System.Exception ex)
            {
                // Any failure is printed and reported as false; rez becomes true only after
                // Serialize has finished.
                System.Console.WriteLine("Исключение " + ex.Message);
            }
            finally
            {
                if (fs != null) fs.Close();

            }
            return rez;

        }

        //десериализация
        public static bool Load(string filename, ref LaboratoryObservable labObs)
        {
            bool rez = false;
            FileStream fs = null;
            try
            {
                fs = File.OpenRead(filename);
                BinaryFormatter formatter = new BinaryFormatter();
                // The binder is asked about each type named in the stream, and a rejected type
                // throws a SerializationException that is caught below.
                formatter.Binder = new LaboratoryBinder();
                // The ref argument is overwritten here; if the root object is of another type, as
                // yields null, the next line throws, and the caller's variable ends up null while
                // the method returns false.
                labObs = formatter.Deserialize(fs) as LaboratoryObservable;
                // Deserialization does not run the constructor, so the handler has to be attached
                // again here, or later edits would leave IsChanged unchanged.
                labObs.CollectionChanged += labObs.LaboratoryObservable_CollectionChanged;
                rez = true;
            }
            catch (System.ArgumentNullException ex)
            {
                System.Console.WriteLine("Исключение " + ex.Message);
            }
            catch (System.Runtime.Serialization.SerializationException ex)
            {
                System.Console.WriteLine("Исключение " + ex.Message);
            }
            catch (System.Security.SecurityException ex)
            {
                System.Console.WriteLine("Исключение " + ex.Message);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Исключение " + ex.Message);
            }
            finally
            {
                if (fs != null) fs.Close();
            }
            return rez;
        }

        public override string ToString()
        {
            // The result does not include the lab name, the date or the items.
            return base.ToString();
        }

        //допускает при загрузке только типы лаборатории
        private sealed class LaboratoryBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for a name it cannot resolve, and such a name is
                // rejected in the same way as a disallowed type.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type != null && IsAllowed(type))
                    return type;
                throw new SerializationException("Недопустимый тип " + typeName);
            }

            private static bool IsAllowed(Type type)
            {
                // Any type from this library's own assembly passes, which covers the lab, item and
                // enum types.
                if (type.Assembly == typeof(LaboratoryObservable).Assembly)
                    return true;
                if (type.IsPrimitive || type == typeof(string) || type == typeof(DateTime))
                    return true;
                // An array passes only when its element type passes, so Equipment[] is allowed
                // through the assembly rule.
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    Type def = type.GetGenericTypeDefinition();
                    // A generic type needs one of these definitions, or one declared inside
                    // ObservableCollection<>, and each of its type arguments must pass in turn;
                    // List<Equipment> passes, Dictionary<string,int> does not.
                    bool known = def == typeof(ObservableCollection<>)
                        || def == typeof(Collection<>)
                        || def == typeof(List<>)
                        || def.DeclaringType == typeof(ObservableCollection<>);
                    if (!known)
                        return false;
                    foreach (Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg))
                            return false;
                    }
                    return true;
                }
                return false;
            }
        }
    }
}
