/*
 * Pairs a FileCommand with the raw value text read for its key from the command file.
 * CommandFile.CheckCommands creates one per recognized key in the COMMANDS section.
 * CheckfileCommand treats the command as set only when Value, upper-cased, equals TRUE; any other
 * text counts as not requested.
 */
using System.Timers;

namespace DataPreparerToolsAndDef
{
    //=============================================================================================
    #region class File_Command



    public class File_Command
    {

        #region Properties =========================================================================
        public FileCommand Command
        {
            get;
            set;
        }
        public string Value { 
            get;
            set;
        }
        #endregion

        #region Eigene Variablen ==================================================================
        #endregion
        #region Konstruktor/ Init ================================================================
        public File_Command(FileCommand Command, string Value)
        {
            this.Command = Command;
            this.Value = Value;
        }
        #endregion
        #region public Methoden ===================================================================
        /// <summary>
        /// Prints the enum name and the value, for example DATAPREPARER_QUIT = TRUE.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} = {1}",Command,Value);
        }
        #endregion

    }
    #endregion

    #region External Declarations
    //=============================================================================================
    #endregion
}
