/*
 * Names two kinds of database element, a table or a view.
 */
namespace DataAccess_Database
{
	internal enum DBElement { Table, View }
}
