// Callers write the sub-namespaces of CommonSettings as short paths (Annotation.LineSegment, Symbols.LatheAxis).
global using Annotation = CommonSettings.Annotation;
global using Symbols = CommonSettings.Symbols;
