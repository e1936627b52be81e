/*
 * Loads token parameters for a user by running a named stored procedure with Dapper parameters.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;

public interface IUsuarioRepositorio
{
    public Task<DadosParametrosTokenDTO> ObterDadosAutenticacaoTokenPorProcedure(string nomeProcedure, DynamicParameters parametros);
}
