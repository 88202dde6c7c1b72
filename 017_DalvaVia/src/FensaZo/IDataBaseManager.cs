/*
 * Declares the WCF contract TimeInfo opens over NetTcp to run SQL text; the select results come
 * back as XML strings.
 */
using System.ServiceModel;

namespace FensaZo
{
    [ServiceContract()]
    public interface IDataBaseManager
    {
        [OperationContract()]
        string executeSelectCommandResTable(string sqlCommandText);

        [OperationContract()]
        string executeSelectCommand(string sqlCommandText);

        [OperationContract()]
        int    executeInsertCommand(string sqlCommandText);
    }
}
