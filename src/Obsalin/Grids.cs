using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Mapster;

namespace Obsalin
{
    /// <summary>
    /// A read-only grid that shows its Datas, one column for each property of T.
    /// </summary>
    public class Grid<T> : DataGridView
    {
        public readonly List<T> Datas = new List<T>();

        private readonly BindingSource Source = new BindingSource();

        public Grid()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            Source.DataSource = Datas;
            DataSource = Source;
            DataBindingComplete += (sender, e) => Translate();
        }

        public void AddData(T data)
        {
            Datas.Add(data);
            Refresh();
        }

        public override void Refresh()
        {
            Source.ResetBindings(false);
            base.Refresh();
        }

        /// <summary>
        /// Each column whose property LangText names takes that caption.
        /// </summary>
        public void Translate()
        {
            foreach (DataGridViewColumn column in Columns)
            {
                column.HeaderText = typeof(LangText).GetProperty(column.DataPropertyName)?.GetValue(LangText.Current) as string ?? column.HeaderText;
            }
        }
    }

    public class ResultGrid : Grid<Lead>
    {
        public void AddResult(Dictionary<string, object> data)
        {
            AddData(data.Adapt<Lead>());
        }
    }

    public class LogGrid : Grid<Log>
    {
        public void AddData(string tool, string message, string category, bool addToDebug)
        {
            AddData(new Log { Time = DateTime.Now, Tool = tool, Message = message, Category = category });
            if (addToDebug) Debug.WriteLine(message, category);
        }
    }
}
