/*
 * Kinds of action recorded in the history log, stored as byte values.
 */
using System.ComponentModel;

namespace TalvoTro.Dominio.Enums;

public enum EnumAcoes : byte
{
    [Description(description: "Sistema")]
    SISTEMA = 0,
    [Description(description: "Criar")]
    CRIAR =1,
    [Description(description: "Editar")]
    EDITAR = 2,
    [Description(description: "Pesquisar")]
    PESQUISAR = 3,
    [Description(description: "Exclusão Lógica")]
    EXCLUSAO_LOGICA = 4,
    [Description(description: "Exclusão Física")]
    EXCLUSAO_FISICA = 5,
    /// <summary>
    /// Both procedure results share the description "Procedure", so a description lookup cannot
    /// tell 6 from 7.
    /// </summary>
    [Description(description: "Procedure")]
    EXECUCAO_PROCEDURE_SUCESSO = 6,
    [Description(description: "Procedure")]
    EXECUCAO_PROCEDURE_ERRO = 7
}
