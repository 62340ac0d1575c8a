using System;
using System.Collections.Generic;
using System.IO;
using DataAccess_Base;
using DataAccess_Database;
using DataPreparer_Config;
using DataPreparerToolsAndDef;
using Xunit;

namespace Tests
{
    public class DataAccessDatabaseTests
    {
        [Fact]
        public void Explore()
        {
            string sys = TestSystem.NewSystemDir();
            DatapreparerConfig config;
            Exception ex = DatapreparerConfig.LoadConfig(out config);
            config.DB_Hostname = "127.0.0.1";
            Directory.CreateDirectory(Path.GetDirectoryName(DataPreparerTools.GetDataBasePath(DB_Type.FIREBIRD, DB_PREPRAW.PREP)));
            Assert.Null(DatapreparerConfig.StoreConfig(config));
            var da = new DataAccessDatabase();
            ex = da.Connect_All();
            Console.WriteLine("connect: " + ex);
            foreach (var f in Directory.GetFileSystemEntries(sys, "*", SearchOption.AllDirectories)) Console.WriteLine(f);
            Assert.Null(ex);
        }
    }
}
