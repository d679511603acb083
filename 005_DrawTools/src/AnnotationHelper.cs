/*
 * Holds the enum sets for annotation operations and layer or shortcut name keys, plus a helper
 * that strips a file URI prefix from a path string.
 */
using System;
using JaltaRa;
using File_MCD;

namespace DrawTools
{
    public class AnnotationEnums
    {
        public enum AnnoFunction { OperationNone = 0, CreateDXF, CreateAnnotationText, UpdateAnnotationText, UpdateAnnotationShortKeys }
        public enum NameKeys { LayerAnno = 0, LayerAnnoBrg, LayerAnnoDst, ShortHead, ShortCol01, ShortCol02, ShortCol03, ShortCol04, ShortCol05 }
    }

    public static class AnnotationHelper
    {
        #region Annotation text processes
        public static string GetCleanPath(string path)
        {
            string path1 = path;
            if (!string.IsNullOrEmpty(path))
            {
                if (path.Length > 8)
                    if (path.Contains("file:") && path.StartsWith("file:///"))
                    { path1 = path.Substring(8); }
            }
            return path1;
        }
        #endregion
    }
}
