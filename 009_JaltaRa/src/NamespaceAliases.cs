// Callers outside namespace JaltaRa write the recorder types as DataRecorder.Observation,
// DataRecorder.ObservationType and DataRecorder.InstrumentSetup.
global using DataRecorder = JaltaRa.DataRecorder;
