// Part of the stand-in for the OPC Classic DA client toolkit "Calrito.OPCToolbox" (see OPCToolbox.cs): the browse
// members the configurator (028_SyneTec) calls. A simulated server's address space comes from the item ids of its
// section in the OPCTOOLBOX_SIMULATION file: "Halle1.Kessel.Temperatur" is the leaf Temperatur in the branch
// Halle1.Kessel below the branch Halle1 (DaSession.Browse). The server browser lists the sections' server URLs.
using System;
using System.Collections.Generic;
using System.IO;

namespace Calrito.OPCToolbox.Client
{
    using Calrito.OPCToolbox;

    public enum EnumAddressSpaceElementType
    {
        BRANCH,
        LEAF
    }

    public enum EnumPropertyData
    {
        ALL
    }

    public class DaAddressSpaceElementBrowseOptions
    {
        public EnumAddressSpaceElementType ElementTypeFilter { get; set; }
    }

    public class DaGetPropertiesOptions
    {
        public EnumPropertyData WhatPropertyData { get; set; }
    }

    public class DaProperty
    {
        public int Id { get; private set; }
        public string Name { get; private set; }
        public string ItemId { get; private set; }

        public DaProperty(int id, string name, string itemId)
        {
            Id = id;
            Name = name;
            ItemId = itemId;
        }
    }

    /// <summary>
    /// a branch or leaf (item) of a server's address space
    /// </summary>
    public class DaAddressSpaceElement
    {
        private readonly EnumAddressSpaceElementType type;

        public DaSession Session { get; set; }
        public string Name { get; private set; }
        public string ItemId { get; private set; }
        public string ItemPath { get; private set; }

        public DaAddressSpaceElement(EnumAddressSpaceElementType type, string name, string itemId, string itemPath, uint objectHandle, DaSession session)
        {
            this.type = type;
            Name = name;
            ItemId = itemId;
            ItemPath = itemPath;
            Session = session;
        }

        public bool IsLeaf
        {
            get { return type == EnumAddressSpaceElementType.LEAF; }
        }

        public int GetDaProperties(DaGetPropertiesOptions options, out DaProperty[] properties, ExecutionOptions executionOptions)
        {
            properties = null;
            return Session == null ? ResultCode.E_FAIL : Session.GetDaProperties(ItemId, out properties);
        }
    }

    /// <summary>
    /// finds the OPC DA servers of this computer: the servers of the simulation file
    /// </summary>
    public class ServerBrowser
    {
        public int Browse(out string[] serverUrls)
        {
            serverUrls = null;
            string file = Environment.GetEnvironmentVariable("OPCTOOLBOX_SIMULATION");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                return ResultCode.E_FAIL;

            List<string> urls = new List<string>();
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    urls.Add(line.Substring(1, line.Length - 2).Trim());
            }
            serverUrls = urls.ToArray();
            return ResultCode.S_OK;
        }
    }
}
