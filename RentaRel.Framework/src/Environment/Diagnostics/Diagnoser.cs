/*
 * Collects diagnosable factories in one list and runs the checks they create. The single-factory
 * Run returns a lazy sequence, so each check runs only as the caller enumerates it. The main Run
 * starts a task for each non-null check from every registered factory and waits for the tasks one
 * at a time. It hands finished results in batches to a formatter and a progress callback.
 * DiagnoseRunner binds that Run to logging handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using RentaRel.Framework.Log;

namespace RentaRel.Framework.Environment.Diagnostics
{
  public class Diagnoser : IDiagnoser
  {
    private readonly List<IDiagnosableFactory> m_factories = new List<IDiagnosableFactory>();

    private static readonly Diagnoser Sm_default = new Diagnoser();

    public static Diagnoser Default
    {
      get { return Sm_default; }
    }

    public ReadOnlyCollection<IDiagnosableFactory> Factories
    {
      // A read-only view over the live list, so later AddFactory or RemoveFactory calls show
      // through it.
      get { return m_factories.AsReadOnly(); }
    }

    public void AddFactory(IDiagnosableFactory a_factory)
    {
      m_factories.Add(a_factory);
    }

    public void AddFactory(Func<int, IDiagnosable> a_factory)
    {
      m_factories.Add(new FuncFactory(a_factory));
    }

    public void AddFactory(Func<int, IEnumerable<IDiagnosable>> a_factory)
    {
      m_factories.Add(new FuncEnumerableFactory(a_factory));
    }

    public void AddFactories(IEnumerable<IDiagnosableFactory> a_factories)
    {
      m_factories.AddRange(a_factories);
    }

    public void RemoveFactory(IDiagnosableFactory a_factory)
    {
      m_factories.Remove(a_factory);
    }

    public IEnumerable<DiagnosticResult> Run(IDiagnosableFactory a_factory, int a_level = DiagnosticLevel.Default)
    {
      if (a_factory == null)
      {
        throw new ArgumentNullException("a_factory");
      }

      var diagnosables = a_factory.Create(a_level);
      if (diagnosables == null)
      {
        return Enumerable.Empty<DiagnosticResult>();
      }
      
      // Nothing is diagnosed until the result is enumerated, and enumerating it twice runs the
      // checks twice.
      return diagnosables.SelectMany(d => d.Diagnose());
    }

    /// <summary>
    /// Minimum time between batches; the batch that holds the last task is reported regardless.
    /// </summary>
    internal TimeSpan DiagnoseResultsUpdateInterval = TimeSpan.FromSeconds(5);

    public IEnumerable<DiagnosticResult> Run(Action<Exception> a_exceptionHandler, int a_level = DiagnosticLevel.Default)
    {
      return Run(new SimpleTextResultFormatter(), a_exceptionHandler, (s, p, pc) => { }, a_level);
    }

    public IEnumerable<DiagnosticResult> Run(Action<Exception> a_exceptionHandler, Action<int, int, string> a_partOfDiagnosticFinished, int a_level = DiagnosticLevel.Default)
    {
      return Run(new SimpleTextResultFormatter(), a_exceptionHandler, a_partOfDiagnosticFinished, a_level);
    }

    public IEnumerable<DiagnosticResult> Run(IDiagnosticResultFormatter a_formatter, Action<Exception> a_exceptionHandler, Action<int, int, string> a_partOfDiagnosticFinished, int a_level = DiagnosticLevel.Default)
    {
      // ToList inside each task makes the checks run on the worker rather than later on the
      // caller's thread.
      var tasks = new List<Task<IEnumerable<DiagnosticResult>>>();
      foreach (IDiagnosableFactory diagnosableFactory in m_factories)
      {
        var diagnosables = diagnosableFactory.Create(a_level);
        if (diagnosables == null)
        {
          continue;
        }

        tasks.AddRange(
          diagnosables.Where(d => d != null).Select(
            diagnosable => Task.Factory.StartNew<IEnumerable<DiagnosticResult>>(
              (obj) => ((IDiagnosable)(obj)).Diagnose().ToList(), diagnosable)));
      }

      var allResults = new List<DiagnosticResult>();
      var allTaskCount = tasks.Count;
      int allTaskCountInitAtTheStart = allTaskCount;
      var finishedTasks = new List<Task<IEnumerable<DiagnosticResult>>>();

      var watch = Stopwatch.StartNew();

      // The index from WaitAny refers to the array built from the current list, and it matches the
      // list because nothing changes the list in between. With no tasks the loop is skipped and an
      // empty list is returned without any progress report.
      while (allTaskCount > 0)
      {
        int index = Task.WaitAny(tasks.ToArray());
        allTaskCount--;

        finishedTasks.Add(tasks[index]);
        tasks.RemoveAt(index);

        // Finished tasks accumulate until the interval has passed or none remain. Example: ten
        // tasks all done within two seconds are flushed in one batch, reported as 10 of 10.
        if (watch.Elapsed < DiagnoseResultsUpdateInterval && allTaskCount != 0)
          continue;
        
        foreach (var finishedTask in finishedTasks)
        {
          // A faulted task's AggregateException goes to the handler, and that task adds no
          // results.
          if (finishedTask.Exception != null)
          {
            a_exceptionHandler(finishedTask.Exception);
          }
          else
          {
            foreach (DiagnosticResult result in finishedTask.Result)
            {
              a_formatter.Append(result);
              allResults.Add(result);
            }
          }
        }

        // Reports the tasks finished so far, the total, and the formatter's cumulative text with
        // its summary.
        a_partOfDiagnosticFinished(allTaskCountInitAtTheStart - allTaskCount, allTaskCountInitAtTheStart, a_formatter.FormattedDiagnostic);

        finishedTasks.Clear();
        watch.Restart();
      }

      return allResults;
    }
  }

  class DiagnoseRunner
  {
    private readonly Diagnoser m_diagnoser;

    public DiagnoseRunner(Diagnoser a_diagnoser)
    {
      m_diagnoser = a_diagnoser;
    }

    public IEnumerable<DiagnosticResult> RunDiagnose(int level = DiagnosticLevel.Default)
    {
      return m_diagnoser.Run(ExceptionHandler, PartOfDiagnosticFinished, level);
    }

    private static void ExceptionHandler(Exception exc)
    {
      Logger.LogInfo("Diagnostic", "DIAGNOSE - BŁĄD", exc);
    }

    private void PartOfDiagnosticFinished(int a_partNumber, int a_partCount, string a_message)
    {
      Logger.LogInfo("Diagnostic", "DIAGNOSE {0}/{1} {2}", null, a_partNumber, a_partCount, a_message);
    }
  }
}
