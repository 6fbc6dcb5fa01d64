/*
 * Endpoints and handler types that give the tests one route per path through the service: a plain
 * answer, a throw, a body checked by auto-validation, and a GET sent through MediatR to a handler
 * that reads a repository and maps with a Mapster profile.
 */
namespace Lordaren.Apps.BackendApi.Tests;

using Carter;
using FluentValidation;
using Mapster;
using MapsterMapper;
using MediatR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;

// Found beside the service like any Lordaren.* plug-in.
public sealed class TestModule : ICarterModule
{
    public void AddRoutes(IEndpointRouteBuilder app)
    {
        app.MapGet("/ping", () => "pong");
        // A lambda that only throws has no natural type, so the explicit string return type is
        // needed to map it.
        app.MapGet("/throw", string () => throw new InvalidOperationException("boom"));
        app.MapPost("/farms", (Farm farm) => farm.Name);
        app.MapGet("/farms/{name}", (string name, ISender sender) => sender.Send(new Farm(name)));
    }
}

public sealed record Farm(string Name) : IRequest<FarmDto>;

public sealed record FarmDto(string Label);

public sealed class FarmValidator : AbstractValidator<Farm>
{
    public FarmValidator() => RuleFor(farm => farm.Name).NotEmpty();
}

public sealed class FarmHandler(IFarmRepository repository, IMapper mapper) : IRequestHandler<Farm, FarmDto>
{
    public Task<FarmDto> Handle(Farm request, CancellationToken cancellationToken) =>
        Task.FromResult(mapper.Map<FarmDto>(repository.Find(request.Name)));
}

public interface IFarmRepository
{
    Farm Find(string name);
}

public sealed class FarmRepository : IFarmRepository
{
    public Farm Find(string name) => new(name);
}

public sealed class FarmProfile : IRegister
{
    /// <summary>
    /// Label is the uppercased Name, so ferme maps to FERME.
    /// </summary>
    public void Register(TypeAdapterConfig config) =>
        config.NewConfig<Farm, FarmDto>().Map(dto => dto.Label, farm => farm.Name.ToUpperInvariant());
}
