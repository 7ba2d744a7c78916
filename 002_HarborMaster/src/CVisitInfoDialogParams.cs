/*
 * Passes serialized visit summary data into the dialog logic.
 */
using HarborMaster;

public class CVisitInfoDialogParams : CLogicParams {
    public CSerializedVisitsSummaryData visitsData;
}
