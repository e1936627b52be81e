/*
 * Reads authentication token parameters by running a named stored procedure through the injected
 * IEcUsersRepositorio and returning the first row as DadosParametrosTokenDTO.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.Interfaces.Repositorio;
using TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;
using Dapper;

namespace TalvoTro.Dados.Repositorios.Autenticacao;
public class UsuarioRepositorio : IUsuarioRepositorio
{
    private readonly IEcUsersRepositorio<DadosParametrosTokenDTO> _iRepositorio;

    public UsuarioRepositorio(IEcUsersRepositorio<DadosParametrosTokenDTO> repositorio)
    {
        _iRepositorio = repositorio;
    }

    /// <summary>
    /// When EcUsersRepositorio is the implementation, a procedure that returns no rows gives null
    /// here.
    /// </summary>
    public async Task<DadosParametrosTokenDTO> ObterDadosAutenticacaoTokenPorProcedure(string nomeProcedure, DynamicParameters parametros)
    {
        return await _iRepositorio.ObterPrimeiroPorProcedure(nomeProcedure, parametros);
    }
}
