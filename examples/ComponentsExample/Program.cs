/*
 * Builds a throwaway SQLite database in a fresh temp folder and points DataBaseConnection.Settings
 * at it. It runs the CREATE TABLE statements from Schema.sql, then adds the Category table, so the
 * settings must be assigned before any Execute or persistence call. Next it inserts three
 * categories, prints the tree HTML read back from that table, and prints a grid built from two
 * in-memory tickets. Finally it clears the settings and deletes the whole folder together with the
 * database file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using BelraTec.CommonUnitity.PageComponents.GeneralComponents;
using DRMIS_CommonBusinessEntities;
using DRMIS_CommonBusinessEntities.FiledAttributes;
using DRMIS_CommonDataBaseAccessUltilites.ThroughADODotNet;

namespace ComponentsExample
{
    /// <summary>
    /// 商品类别：顶级类别的上级是它自己。
    /// </summary>
    [AttributesForEntity("Category", "CategoryID")]
    public class Category
    {
        /// <summary>
        /// Primary key column, named by the second argument of AttributesForEntity and passed to
        /// the tree as its key field.
        /// </summary>
        public Guid CategoryID { get; set; }

        [AttributesForFacade("类别名称", IsGridViewTitle = true)]
        public string CategoryName { get; set; }

        /// <summary>
        /// Holds the parent object rather than a Guid, while the Category table stores ParentID as
        /// a uniqueidentifier; the facade marks it as a relevance shown by the parent's
        /// CategoryName.
        /// </summary>
        [AttributesForFacade("上级类别", OperateType = "relevance", RelevancePropertyName = "CategoryName")]
        public Category ParentID { get; set; }
    }

    /// <summary>
    /// 票据：只在列表中，不存数据库。
    /// </summary>
    [AttributesForEntity("Ticket", "TicketID")]
    public class Ticket
    {
        public Guid TicketID { get; set; }

        [AttributesForFacade("影片", IsGridViewTitle = true)]
        public string MovieName { get; set; }

        [AttributesForFacade("座位", IsGridViewTitle = true)]
        public string Seat { get; set; }

        [AttributesForFacade("已付款", DisplayType = "bool", IsGridViewTitle = true)]
        public bool Paid { get; set; }
    }

    /// <summary>
    /// 用页面组件生成一棵类别树（来自数据表）和一张票据列表（来自内存中的列表），打印其 HTML。
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder
            // and database file.
            string folder = Path.Combine(Path.GetTempPath(), "braritix-example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The provider name and the SQLite connection string both point at the database file
            // inside the temp folder.
            DataBaseConnection.Settings = new ConnectionStringSettings("example",
                "Data Source=" + Path.Combine(folder, "example.db") + ";Version=3;", "Mono.Data.Sqlite");
            string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql"));
            // Splitting on ';' also yields empty pieces and pieces without DDL; only the pieces
            // containing "CREATE TABLE" are executed.
            foreach (string statement in schema.Split(';'))
                if (statement.Contains("CREATE TABLE"))
                    DataBaseConnection.Execute(statement);
            DataBaseConnection.Execute("CREATE TABLE [Category] ([CategoryID] uniqueidentifier NOT NULL PRIMARY KEY, [CategoryName] nvarchar(50), [ParentID] uniqueidentifier)");

            CommonPersistenceWithDB persistence = new CommonPersistenceWithDB();
            Category drinks = new Category() { CategoryID = Guid.NewGuid(), CategoryName = "饮品" };
            // A top-level category is its own parent, as the class summary requires, so the
            // reference is set before the insert.
            drinks.ParentID = drinks;
            persistence.Insert(drinks);
            persistence.Insert(new Category() { CategoryID = Guid.NewGuid(), CategoryName = "咖啡", ParentID = drinks });
            persistence.Insert(new Category() { CategoryID = Guid.NewGuid(), CategoryName = "茶", ParentID = drinks });

            // The tree is read from the Category table just filled, keyed by CategoryID, linked by
            // ParentID and labelled by CategoryName.
            Console.WriteLine(DRM_TreeView.GetTreeViewHtmlContent<Category>("商品类别", "CategoryID", "ParentID", "CategoryName", "#", "_self"));
            Console.WriteLine();

            List<Ticket> tickets = new List<Ticket>()
            {
                new Ticket() { TicketID = Guid.NewGuid(), MovieName = "海上钢琴师", Seat = "5排8座", Paid = true },
                new Ticket() { TicketID = Guid.NewGuid(), MovieName = "大闹天宫", Seat = "7排2座", Paid = false }
            };
            // Nothing pages the list, so the paging values are set by hand: 2 tickets, one page of
            // size 10.
            MovieTicketActionForm ticketGrid = new MovieTicketActionForm()
            {
                ControllerName = "Ticket",
                ViewName = "Index",
                NewObjectActionName = "New",
                DetailObjectActionName = "Detail",
                EditObjectActionName = "Change",
                DeleteObectActionName = "Refund",
                GridTitle = "票据列表",
                PageSize = 10,
                TotalPages = 1,
                TotalObjects = tickets.Count
            };
            Console.WriteLine(ticketGrid.GetPagingGrid(tickets, 1));

            // The settings are cleared before the recursive delete removes the folder and
            // example.db.
            DataBaseConnection.Settings = null;
            Directory.Delete(folder, true);
        }
    }
}
