/*
 * Loads tip lines from an embedded UTF-8 text resource, but only when the default culture is
 * active, and returns a random tip on each call. With any other culture, a missing resource or a
 * null stream, the list stays empty and an empty string is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Common.Localization;

namespace Common.Progress.Collections
{
    public class TipsCollection
    {
        private const string _tipsResourceName = "Common.Progress.Resources.Tips.txt";

        private List<string> _tips;
        private static readonly Random _random = new Random();

        public TipsCollection()
        {
            InitTips();
        }

        public string GetNextTip()
        {
            // Random.Next(0) returns 0, so drawing an index before the emptiness check does not
            // throw.
            int index = _random.Next(_tips.Count);
            if (_tips.Count <= 0)
                return string.Empty;
            return _tips[index];
        }

        private void InitTips()
        {
            _tips = new List<string>();

            // For any non-default culture the list is left empty.
            if (!Translator.Instance.IsDefaultCulture)
                return;

            var assembly = Assembly.GetExecutingAssembly();
            if (assembly.GetManifestResourceNames().Contains(_tipsResourceName))
            {
                using (Stream stream = assembly.GetManifestResourceStream(_tipsResourceName))
                {
                    if (stream != null)
                    {
                        using (var streamReader = new StreamReader(stream, Encoding.UTF8))
                        {
                            string line;
                            while ((line = streamReader.ReadLine()) != null)
                            {
                                // Each line, blank ones included, becomes one tip.
                                _tips.Add(line);
                            }
                            return;
                        }
                    }
                }
            }
        }
    }
}
