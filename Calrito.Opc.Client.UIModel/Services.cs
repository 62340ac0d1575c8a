/*
 * Wraps the server calls and small UI services that the view models use. MethodService calls a
 * server method and turns its status and output arguments into an OutputArgumentsContext holding
 * either an error, or an info message plus warnings. BackgroundWorkerService runs work off the
 * calling thread, and DialogService shows message boxes. ServerServices and MethodService are used
 * through their shared Instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Calrito.Opc.Client.Interfaces.Services.DialogService;
using Calrito.Opc.Ua.Toolkit;
using Calrito.Opc.Ua.Toolkit.Client;

namespace Calrito.Opc.Client.Services
{
    public class ServerServices
    {
        public static readonly ServerServices Instance = new ServerServices();

        public IList<ReferenceDescription> Browse(Session session, NodeId nodeId, BrowseOptions browseOptions)
        {
            return session.Browse(nodeId, browseOptions);
        }
    }

    /// <summary>What a model-designer method answered: [result (0 = done), message, node id, warnings].</summary>
    public class OutputArgumentsContext
    {
        /// <summary>
        /// Warnings starts as an empty array, so HasWarnings works when the call failed or returned
        /// no warnings.
        /// </summary>
        public OutputArgumentsContext() { Warnings = new string[0]; }
        public string Error { get; set; }
        public string Info { get; set; }
        public string[] Warnings { get; set; }
        public bool HasError { get { return Error != null; } }
        public bool HasInfo { get { return Info != null; } }
        public bool HasWarnings { get { return Warnings.Length > 0; } }
    }

    public class MethodService
    {
        public static readonly MethodService Instance = new MethodService();

        public StatusCode CallMethod(Session session, NodeId objectId, NodeId methodId, IList<object> inputArguments, out IList<object> outputArguments)
        {
            return session.Call(objectId, methodId, inputArguments, out outputArguments);
        }

        public OutputArgumentsContext HandleOutputArguments(StatusCode status, IList<object> outputArguments)
        {
            var context = new OutputArgumentsContext();
            // Checked in order: a bad status, fewer than four outputs, then a non-zero result
            // code; only after that are message and warnings taken. For example, a good status
            // with outputs 0, "Node created", an id and an empty array gives Info "Node created"
            // and no warnings, while 2, "Name exists" gives Error "Name exists".
            if (!status.IsGood()) context.Error = "The server answered " + status + ".";
            else if (outputArguments == null || outputArguments.Count < 4) context.Error = "The server answered no result.";
            else if (!Equals(outputArguments[0], 0)) context.Error = (string)outputArguments[1];
            else
            {
                context.Info = (string)outputArguments[1];
                // The node id in the third output is not used here.
                context.Warnings = (string[])outputArguments[3];
            }

            return context;
        }
    }

    public interface IBackgroundWorkerService
    {
        Action<DoWorkEventArgs> DoWork { get; set; }
        Action<RunWorkerCompletedEventArgs> WorkerCompleted { get; set; }
        void Initialize(bool workerReportsProgress, bool workerSupportsCancellation);
        void DoWorkAsync(object argument);
    }

    /// <summary>Runs DoWork on a worker thread and WorkerCompleted, with its result or error, where DoWorkAsync was called.</summary>
    public class BackgroundWorkerService : IBackgroundWorkerService
    {
        /// <summary>
        /// One worker shared by every user of Instance; NewInstance returns a separate one.
        /// </summary>
        public static readonly BackgroundWorkerService Instance = new BackgroundWorkerService();

        private readonly BackgroundWorker worker = new BackgroundWorker();

        public Action<DoWorkEventArgs> DoWork { get; set; }
        public Action<RunWorkerCompletedEventArgs> WorkerCompleted { get; set; }

        public IBackgroundWorkerService NewInstance() { return new BackgroundWorkerService(); }

        /// <summary>
        /// Call this once before DoWorkAsync. The handlers read DoWork and WorkerCompleted only
        /// when they fire, so both can be set later; DoWork must be set before work starts, while
        /// WorkerCompleted may stay null.
        /// </summary>
        public void Initialize(bool workerReportsProgress, bool workerSupportsCancellation)
        {
            worker.WorkerReportsProgress = workerReportsProgress;
            worker.WorkerSupportsCancellation = workerSupportsCancellation;
            worker.DoWork += (s, e) => DoWork(e);
            worker.RunWorkerCompleted += (s, e) => { if (WorkerCompleted != null) WorkerCompleted(e); };
        }

        /// <summary>
        /// BackgroundWorker throws InvalidOperationException if this is called while the previous
        /// run is still busy.
        /// </summary>
        public void DoWorkAsync(object argument) { worker.RunWorkerAsync(argument); }
    }

    public class DialogService : IDialogService
    {
        public void ShowMessageBoxWarning(string message)
        {
            MessageBox.Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public bool ShowMessageBoxQuestion(string message)
        {
            return MessageBox.Show(message, "Question", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
