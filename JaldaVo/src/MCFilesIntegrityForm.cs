using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;

namespace JaldaVo
{
    /// <summary>
    /// Checks the files of one media-center drop before they are queued: each must be readable,
    /// and files with the same content count once. The problems go to Form_MCErrors, where the
    /// user may still allow a duplicate.
    /// </summary>
    public class MCFilesIntegrityForm
    {
        private readonly string[] _files;
        private readonly Window _owner;
        private readonly bool _alwaysShow;
        private readonly Dictionary<string, string> _hashes = new Dictionary<string, string>();
        private readonly List<MCFileError> _errors = new List<MCFileError>();

        public MCFilesIntegrityForm(string[] files, Window owner, bool alwaysShow)
        {
            _files = files ?? new string[0];
            _owner = owner;
            _alwaysShow = alwaysShow;
        }

        /// <summary>Reads every file once; an unreadable one is noted as failed.</summary>
        public void InitMCComm()
        {
            using (var md5 = MD5.Create())
                foreach (string f in _files)
                {
                    try
                    {
                        using (var fs = File.OpenRead(f))
                            _hashes[f] = BitConverter.ToString(md5.ComputeHash(fs));
                    }
                    catch (Exception ex)
                    {
                        _errors.Add(new MCFileError { FileName = f, Problem = ex.Message });
                    }
                }
        }

        /// <summary>
        /// Every file after the first of the same content is a duplicate. When there are problems
        /// (or always, if asked) the errors window is shown and waited for.
        /// </summary>
        public void ResolveMCduplicated()
        {
            foreach (var group in _hashes.GroupBy(q => q.Value))
                foreach (var dup in group.Skip(1))
                    _errors.Add(new MCFileError { FileName = dup.Key, Problem = "= " + Path.GetFileName(group.First().Key), IsDuplicate = true });

            if (_errors.Count == 0 && !_alwaysShow)
                return;
            var dispatcher = _owner?.Dispatcher ?? Application.Current?.Dispatcher;
            dispatcher?.Invoke(() =>
            {
                foreach (var e in _errors)
                    Form_MCErrors.Errors.Add(e);
                new Form_MCErrors { Owner = _owner }.ShowDialog();
            });
        }

        /// <summary>The readable files, without the duplicates the user did not allow.</summary>
        public string[] GetAllowedFiles()
        {
            return _files.Where(f => _hashes.ContainsKey(f) && !_errors.Any(e => e.FileName == f && !e.Allow)).ToArray();
        }
    }
}
