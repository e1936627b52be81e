/*
 * Deployment environments, byte-backed, each described by its own short name.
 */
using System.ComponentModel;

namespace TalvoTro.Dominio.Enums;
public enum EnumAmbiente : byte
{
    [Description(description: "DEV")]
    DEV = 0,
    [Description(description: "QA")]
    QA = 1,
    [Description(description: "HML")]
    HML = 2,
    [Description(description: "PRD")]
    PRD = 3,
}
