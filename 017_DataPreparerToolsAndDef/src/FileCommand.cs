/*
 * The commands CommandFile can report. CheckCommands never produces NONE.
 */
namespace DataPreparerToolsAndDef
{
    public enum FileCommand {
        DATAPREPARER_QUIT,
        ALARMCOLLECTOR_QUIT,
        NONE,
    };
}
