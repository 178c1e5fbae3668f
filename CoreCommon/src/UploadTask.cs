/*
 * Prepares one or more paths as a single uploadable file and runs an upload command once it is
 * ready. A lone regular file is used as it is. A directory or several paths are zipped into a
 * generated temporary path, which Dispose deletes. Preparation starts in the constructor and is
 * exposed as Initialization. Process waits on a pool thread for either FileReadySignal or
 * cancellation.
 */
using Core.Common.Managers;
using Core.Data;
using Core.Data.Commands;
using Core.Data.Helpers;
using Core.Data.Logger;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Common
{
	public class UploadTask : IDisposable, IAsyncInitialization
	{
		public event EventHandler Upload;

		public event EventHandler Uploaded;

		public event EventHandler Aborted;

		public Guid ProgressKey { get; } = Guid.NewGuid();

		public Task Initialization { get; }

		public string FilePath { get; }

		/// <summary>
		/// True only when FilePath is a generated zip, which marks it for deletion.
		/// </summary>
		private bool IsTemporary { get; }

		private List<string> Paths { get; }

		public readonly ManualResetEventSlim FileReadySignal = new ManualResetEventSlim(false);

		public readonly CancellationTokenSource Cts = new CancellationTokenSource();

		public CancellationToken Token => Cts.Token;

		public UploadTask(List<string> paths)
		{
			Paths = paths;

			// Traced cases: ["a.txt"] keeps a.txt, ["dir"] zips it, and ["a","b"] zips both. An
			// empty list also takes the zip branch.
			if (Paths.Count == 1)
			{
				var attr = File.GetAttributes(Paths.Single());
				if (attr.HasFlag(FileAttributes.Directory))
				{
					FilePath = ZipFileHelper.GetZipPath();
					IsTemporary = true;
				}
				else
				{
					FilePath = Paths.Single();
				}
			}
			else
			{
				FilePath = ZipFileHelper.GetZipPath();
				IsTemporary = true;
			}

			// Started last so FilePath and IsTemporary are set before preparation reads them.
			Initialization = PrepareFileToUpload();
		}

		public UploadTask(string path)
			: this(new List<string> { path })
		{
		}

		private void OnFileReady()
		{
			FileReadySignal.Set();
		}

		private void OnUploaded()
		{
		}

		private void OnAborted()
		{
			Dispose();
		}

		public void Process(MainCommand uploadCommand)
		{
			var waitHandler = new WaitCallback(obj =>
			{
				// Subscribed inside the pool callback, just before the command may run.
				uploadCommand.CommandFinished += (sender, args) => OnUploaded();

				// Waits off the UI thread until the file is ready, however long zipping takes. The
				// command is skipped when preparation failed and cancelled the token.
				if (WaitHandle.WaitAny(new[] { FileReadySignal.WaitHandle, Token.WaitHandle }) == 0)
				{
					uploadCommand.Execute();
				}
			});

			_ = ThreadPool.QueueUserWorkItem(waitHandler);
		}

		private async Task PrepareFileToUpload()
		{
            try
            {
				ProgressBarManager.SetProgress(ProgressKey, null);
				if (Paths.Count == 1)
				{
					var attr = File.GetAttributes(Paths.Single());
					if (attr.HasFlag(FileAttributes.Directory))
					{
						// A single regular file skips zipping but still reaches OnFileReady.
						_ = await Task.Run(() => ZipFileHelper.CreateZipArchiveAsync(Paths.Single(), FilePath));
					}
				}
				else
				{
					_ = await Task.Run(() => ZipFileHelper.CreateZipArchiveAsync(Paths, FilePath));
				}
				OnFileReady();
			} catch (Exception ex)
            {
				// Cancelling makes a pending Process wait stop instead of hanging.
				Cts.Cancel();
				// Failed preparation leaves FileReadySignal unset.
				LogManager.WriteExceptionToLog(nameof(UploadTask), nameof(PrepareFileToUpload), ex);
			} finally
            {
				ProgressBarManager.HideProgress(ProgressKey);
			}
		}

		private void DeleteFileIfTemporary()
		{
			// Delete errors are logged, not thrown, so Dispose does not fail.
			if (IsTemporary)
			{
				try
				{
					File.Delete(FilePath);
				}
				catch (Exception ex)
				{
					LogManager.WriteExceptionToLog(nameof(UploadTask), nameof(DeleteFileIfTemporary), ex);
				}
			}
		}

		public void Dispose()
		{
			DeleteFileIfTemporary();
		}
	}
}
