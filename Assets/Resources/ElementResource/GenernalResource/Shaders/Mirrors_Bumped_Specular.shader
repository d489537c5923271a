Shader "Mirrors/Bumped Specular" {}
