/*
 * Wraps an OpenFileDialog so callers on any thread can show it and block until it closes.
 * ShowDialogOnThread shows it at once on the owner's UI thread, or else starts an STA worker and
 * joins it. ShowDialogCore then marshals onto the owner's thread if needed, stores the result in
 * dialogResult, and raises fileSelected with the filter, the result and the chosen names. Handlers
 * are added and removed without locks.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

public sealed class FileDialogHelper {
  /// <summary>
  /// Despite its name, GetFileName returns the filter string passed in, not a chosen file; the
  /// chosen names come through GetFileNames.
  /// </summary>
  public sealed class FileSelectedEventArgs : EventArgs {
    private string fileName;

    private DialogResult dialogResult;

    private string[] fileNames;

    public FileSelectedEventArgs(string filter, DialogResult dResult, string[] choosedFiles) {
      SetFileName(filter);
      SetDialogResult(dResult);
      SetFileNames(choosedFiles);
    }

    public string GetFileName() {
      return fileName;
    }

    private void SetFileName(string value) {
      fileName = value;
    }

    public DialogResult GetDialogResult() {
      return dialogResult;
    }

    private void SetDialogResult(DialogResult value) {
      dialogResult = value;
    }

    public string[] GetFileNames() {
      return fileNames;
    }

    private void SetFileNames(string[] value) {
      fileNames = value;
    }
  }

  private EventHandler<FileDialogHelper.FileSelectedEventArgs> fileSelected;

  public OpenFileDialog Dialog;

  public Form Owner;

  private System.Threading.Thread dialogThread;

  private DialogResult dialogResult;

  public FileDialogHelper()
    : this(null) { }

  public FileDialogHelper(Form form) {
    Owner = form;
    Dialog = new OpenFileDialog();
    // None until a dialog has been shown, then it keeps the last result between calls.
    dialogResult = DialogResult.None;
  }

  public void AddFileSelectedHandler(EventHandler<FileDialogHelper.FileSelectedEventArgs> fileDialogClosed) {
    EventHandler<FileDialogHelper.FileSelectedEventArgs> current = this.fileSelected;
    EventHandler<FileDialogHelper.FileSelectedEventArgs> previous;
    // Retries until CompareExchange finds the field unchanged since it was read, so a concurrent
    // add or remove is never lost.
    do {
      previous = current;
      EventHandler<FileDialogHelper.FileSelectedEventArgs> combined = (EventHandler<FileDialogHelper.FileSelectedEventArgs>) Delegate.Combine(previous, fileDialogClosed);
      current = System.Threading.Interlocked.CompareExchange<EventHandler<FileDialogHelper.FileSelectedEventArgs>>(ref this.fileSelected, combined, previous);
    } while (current != previous);
  }

  /// <summary>
  /// Same retry loop as AddFileSelectedHandler, but with Delegate.Remove.
  /// </summary>
  public void RemoveFileSelectedHandler(EventHandler<FileDialogHelper.FileSelectedEventArgs> fileDialogClosed) {
    EventHandler<FileDialogHelper.FileSelectedEventArgs> current = this.fileSelected;
    EventHandler<FileDialogHelper.FileSelectedEventArgs> previous;
    do {
      previous = current;
      EventHandler<FileDialogHelper.FileSelectedEventArgs> remaining = (EventHandler<FileDialogHelper.FileSelectedEventArgs>) Delegate.Remove(previous, fileDialogClosed);
      current = System.Threading.Interlocked.CompareExchange<EventHandler<FileDialogHelper.FileSelectedEventArgs>>(ref this.fileSelected, remaining, previous);
    } while (current != previous);
  }

  public string GetFilter() {
    return Dialog.Filter;
  }

  public void SetFilter(string value) {
    Dialog.Filter = value;
  }

  public int GetFilterIndex() {
    return Dialog.FilterIndex;
  }

  public void SetFilterIndex(int value) {
    Dialog.FilterIndex = value;
  }

  public string GetFileName() {
    return Dialog.FileName;
  }

  public void SetFileName(string value) {
    Dialog.FileName = value;
  }

  public string[] GetFileNames() {
    return Dialog.FileNames;
  }

  public string GetInitialDirectory() {
    return Dialog.InitialDirectory;
  }

  public void SetInitialDirectory(string value) {
    Dialog.InitialDirectory = value;
  }

  /// <summary>
  /// The filter argument is not applied to Dialog.Filter and only travels to the event args, so set
  /// the filter with SetFilter before calling.
  /// </summary>
  public DialogResult ShowDialogOnThread(string filter) {
    // On the owner's own thread the dialog is shown right here: a worker would invoke back onto
    // this thread while it waits in Join.
    if (Owner != null && !Owner.InvokeRequired) {
      ShowDialogCore(filter);
      return dialogResult;
    }
    // A Thread can be started only once, so each call gets its own.
    dialogThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ShowDialogCore));
    // OpenFileDialog needs a single-threaded apartment, so the worker is set to STA before Start.
    dialogThread.SetApartmentState(System.Threading.ApartmentState.STA);
    dialogThread.Start(filter);
    // Join blocks until ShowDialogCore returns, so dialogResult holds this dialog's result when it
    // is read.
    dialogThread.Join();
    return dialogResult;
  }

  private void ShowDialogCore(object filter) {
    // When the owner form belongs to another thread, the dialog is marshalled onto that form's UI
    // thread instead of the STA worker. ShowDialogOnThread starts no worker when it runs on that
    // UI thread itself.
    if (Owner != null && Owner.InvokeRequired) {
      Owner.Invoke(new Action(() => ShowDialogCore(filter)));
      return;
    }
    // With a null Owner the dialog is shown unowned.
    dialogResult = Dialog.ShowDialog(Owner);
    if (fileSelected == null)
      return;
    // Raised for every result, including Cancel, on whichever thread showed the dialog, so
    // handlers should check GetDialogResult.
    fileSelected(this, new FileDialogHelper.FileSelectedEventArgs(filter as string, dialogResult, Dialog.FileNames));
  }
}
