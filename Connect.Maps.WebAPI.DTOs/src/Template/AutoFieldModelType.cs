namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum AutoFieldModelType
    {
        CollectedBy = 0,
        DeviceType,
        DeviceID,
        CorrectionStatus,
        CorrectionSource,
        CreationDateTime,
        UpdateDateTime,
        EstimatedAccuracy,
        GeometryCaptureType,
        GeometryLength,
        GeometryArea,
        PDOP,
        HDOP,
        Todo,
        Workspace,
        EstimatedVerticalPrecision,
        Increment
    }
}
