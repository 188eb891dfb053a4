/*
 * The stand-in for the database provider plug-in's connection options: the SQLite file name in a
 * text box, shown by frmDBConnection.
 */
using System.Data.Common;
using System.Windows.Forms;
using Kernel.Data;

namespace SqliteDS
{
    public class SqliteConnectionOptions : UserControl, IConnectionOptions
    {
        public TextBox FileName = new TextBox();

        public SqliteConnectionOptions()
        {
            FileName.Name = "FileName";
            FileName.Dock = DockStyle.Top;
            Controls.Add(FileName);
        }

        public void GetData(CustomProvider Provider)
        {
            FileName.Text = ((SqliteProvider)Provider).FileName;
        }

        public void SetData(CustomProvider Provider)
        {
            DbConnectionStringBuilder lBuilder = new DbConnectionStringBuilder();
            lBuilder.Add("Data Source", FileName.Text);
            Provider.ConnectionString = lBuilder.ConnectionString;
        }

        public void SetFocus()
        {
            FileName.Focus();
        }
    }
}
